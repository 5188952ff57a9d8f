/// <summary>
/// Settings shared by the whole game.
/// </summary>
public class GlobalDefine {
	// Separates the fields of a data table's row.
	public static readonly char Data_Little_Symbol = ',';
	// The device's quality level: the light, the effects and the ball's trail show only above 0.
	public static int PhoneLevel = 1;
}
