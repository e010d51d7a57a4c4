/**
* Stores CameraPath's current support for path preview functionality
* 
* This class provides a central place to query what is supported.
*/
public class CameraPathPreviewSupport {
	
	/**
	 * checks whether path preview support is enabled
	 * 
	 * @return True if enabled; false if not
	 */
	public static bool previewSupported	{
		// Always true, so callers checking this never take an unsupported branch.
		get {
			return true;
		}
	}
	
	/**
	 * returns an ignorable string on why something might not be supported
	 * 
	 * support is avaliable, so there's nothing to explain
	 * 
	 * @return an empty string
	 */
	public static string previewSupportedText	{
		// Stays empty while previewSupported reports true.
		get {
			// nothing to say (support is available!)
			return string.Empty;
		}
	}
	
}
