/// <summary>
/// Flies a diamond from a button to the diamond counter.
/// </summary>
public class DiamondFlyAction : MoneyFlyAction {
	public static new DiamondFlyAction Instance;

	protected override void Awake() {
		Instance = this;
	}
}
