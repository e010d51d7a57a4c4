using System.Xml.Serialization;

/**
 * Static class contaning conversion functionality to serialize and deserialize XML into generic variables, arrays, etc
 */
public class XMLVariableConverter {
     
}
