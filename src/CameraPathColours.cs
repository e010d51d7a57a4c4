using UnityEngine;

/**
* A collection of colours used within CameraPath
* 
* This is simply used to unify colourings more easily (greens for start, reds for stop, etc)
*/
public class CameraPathColours {

	/** dark red, typically used to signify an end of a path */
	public static Color RED	=	new Color(.6f, 0, 0);

	/** green, typically used to signify a start of a path */
	public static Color GREEN	=	new Color(0, .5f, 0);
	
	/** darker green, typically used to signify a start of a path */
	public static Color DARKGREEN	=	new Color(0, .2f, 0);
	
	/** blue, typically used to signify a control point of a path */
	public static Color BLUE	=	new Color(0, 0, .6f);
	
	/** grey lighter then DARKGREY */
	public static Color GREY =	new Color(.6f, .6f, .6f);
	
	/** grey darker then GREY */
	public static Color DARKGREY	=	new Color(.2f, .2f, .2f);
	
	/** neather blue but different enough to stand out from the BLUE */
	public static Color CYAN	=	new Color(0, .3f, .8f);
	
	/** dark pink */
	public static Color PURPLE	=	new Color(.5f, .1f, .5f);
	
	/** pink */
	public static Color MAGENTA	=	new Color(.8f, .1f, .8f);
	
	/** neutral white */
	public static Color WHITE	=	new Color(1, 1, 1);
	
	/// <summary>
	/// Every colour is a static, non-readonly field, so reassigning one changes it for every user.
	/// Instances carry no state of their own.
	/// </summary>
	public CameraPathColours() {}
	
}
