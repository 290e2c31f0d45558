public class Defs
{
  /// <summary>
  /// These numbers must match the layers set up in the project.
  /// </summary>
  public static	int	LAYER_NOLIGHING = 9;
  public static	int	LAYER_WALK_COL = 8;
  public static int LAYER_NOSHADOWLIGHT = 10;
  
  /**
   * Final access to db file, define on your own
   */
  public static string DB_URL = "http://localhost:88/pal2d/";
}
