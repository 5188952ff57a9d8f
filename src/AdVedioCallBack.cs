/// <summary>
/// Receives the end of a video ad from the ad SDK and runs the callback set for it once.
/// </summary>
public class AdVedioCallBack {
	private static AdVedioCallBack instance;
	private System.Action callback;

	public static AdVedioCallBack Instance {
		get {
			if (instance == null) {
				instance = new AdVedioCallBack();
			}
			return instance;
		}
	}

	public void SetCallback(System.Action callback) {
		this.callback = callback;
	}

	public void OnVideoEnd() {
		System.Action run = callback;
		callback = null;
		if (run != null) {
			run();
		}
	}
}
