/*
 * Player state for the controlled player's choice between receiving and spiking. On entry the
 * player runs to the spike stand position. When the run ends, a deadline is set from the latest
 * moment either action can still start. The state then goes straight to spiking when debug is set,
 * or listens for a drag at 0.1 time scale. A downward drag picks ReceiveBall, any other drag picks
 * SpikeBall, and passing the deadline falls back to ReceiveBall.
 */
using UnityEngine;

public class WaitOperation : PlayerState {

	private ReceiveBall receiveBall;
	private SpikeBall spikeBall;
	private DragDetector dragDetector;
	private static readonly float acceptTimeSpan = 11.5f;
	public static string JUMP_UP = "qitiao";
	private bool ignoreInput;

	public WaitOperation(PlayerStates m , ReceiveBall receiveBall, SpikeBall spikeBall):base(m, 1f, 1.5f){
		this.receiveBall = receiveBall;
		this.spikeBall = spikeBall;
		Stage _stage = getPlayer().getMatch().stage;
		dragDetector = _stage.gameUI.dragDetector;

	}
	private float deadLine = -1;

	private bool debug = true;

	public override void enterState ()
	{
		base.enterState ();
		Player player = getPlayer();
		// Only the controlled role may use this state; any other player is sent to IdleBreathInt.
		if(!player.isControlledRole()){
			Debug.LogError(player.name+" is not controled player, can not enter waitOp state!");
			getPlayerStates().switchState(PlayerStates.IdleBreathInt);
			return;
		}

		UnityEngine.Quaternion faceTo = player.getTeamFaceTo();
		Vector3 toPos = spikeBall.forcastStandPos(faceTo);
		fixRunSpeedInNextRun(0.25f);
		runTo(player, toPos, faceTo, runToEnd);
		// deadLine stays -1 until the run ends, which keeps update from timing out early.
		deadLine = -1;
		ignoreInput = false;
	}

	private void beginSlowPlay(){
		Time.timeScale = 0.1f;
	}
	private void makeSlowPlayEnd(){
		Time.timeScale = 1;
	}

	private void runToEnd(){
		float receiveTime = getLatestReceiveTimestamp();
		float spikeTime = getLatestSpikeTimestamp();
		// The deadline is the earlier of the two latest start times, so either action can still
		// start in time when the player chooses it.
		deadLine = Mathf.Min(receiveTime , spikeTime);
		ignoreInput = false;
		if(deadLine > Time.time){
			float timeLeft = deadLine - Time.time;
			startDragHint(timeLeft);
			Debug.Log("timeLeft for user operation:"+timeLeft);
		}else{
			Debug.LogError("no time left for user operation....");
		}

		if(debug){
			getPlayerStates().switchState(PlayerStates.SpikeBall);
		}else{
			dragDetector.registe(onDown , onDrag);
			beginSlowPlay();
		}
	}

	public override void update ()
	{
		base.update ();
		if(deadLine > 0 && Time.time >= deadLine && isStateEntered()){
			// timeout! play receive ball!!
			getPlayerStates().switchState(PlayerStates.ReceiveBall);
		}		
	}

	public override void exitState ()
	{
		base.exitState ();
		dragDetector.unRegiste(onDown , onDrag);
		// Every exit unregisters the drag callbacks and restores time scale 1, whichever way the
		// state was left.
		makeSlowPlayEnd();
	}

	private void onDown(GameObject go , bool state){
        if (ignoreInput) return;
        if (!isStateEntered()) {
			// cancel regiest
			dragDetector.unRegiste(onDown , onDrag);
			return;
		}
	}
	private void onDrag(GameObject go , Vector2 delta){
		if (ignoreInput) return;
        if (!isStateEntered()) {
			// cancel regiest
			dragDetector.unRegiste(onDown , onDrag);
			return;
		}

		DragDetector.DragLog log = dragDetector.getLatestDragLog();
		// The drag must last longer than four frames before it counts.
		if(log.draggingTime - log.dragStartTime > Time.deltaTime * 4){
			// 持续拖动时间足够长 , 舍弃一开始的镜头抖动
			
			float timeLeft = deadLine - Time.time;
			// With acceptTimeSpan seconds or more left, the drag is refused: a jump hint plays and
			// input is ignored until about 0.1 s before that clip ends.
			if(timeLeft < acceptTimeSpan){
				// 判断用户的触摸方向 , 触发相应的事件
				Vector2 drag = log.draggingPoint - log.dragStartPoint;
				if(drag.y < 0){
					getPlayerStates().switchState(PlayerStates.ReceiveBall);
				}else{
					getPlayerStates().switchState(PlayerStates.SpikeBall);
				}
			}else{
				// 播放提示动画 , 屏蔽用户的点击 , 提升用户体验
				AniProxy ani = getPlayer().getAnimation();
				AnimationState aState = ani[JUMP_UP];
				float dTime = aState.length - 0.1f;
				ani.CrossFade(JUMP_UP);
				ignoreInput = true;
				Match.addDelayTask(delegate(object Object) {
					// the match may have ended while the jump animation was playing.
					if(isStateEntered()){
						ignoreInput = false;
						ani.CrossFade(IdleBreath.ANI_BREATH);
					}
				}, dTime);
				
				
			}
			makeSlowPlayEnd();
		}
	}

	private float getLatestReceiveTimestamp(){
		float clickPosPercent = receiveBall.getClickRelPos().y;
		float timeSpan = 0;// = 接球时间+当前动画花费的时间
		getPlayer().forCastBallPos(clickPosPercent , out timeSpan);
		float animationClipPreTime = receiveBall.getAniPreTime();
		float rotateTimeInNextState = 0.3f;
		// The result is when the ball reaches the click height, minus the clip's lead time and 0.3
		// s to turn. For example, the ball arriving in 1.2 s with a 0.5 s lead gives now + 0.4 s.
		return Time.time + (timeSpan - animationClipPreTime - rotateTimeInNextState);
	}
	private float getLatestSpikeTimestamp(){
		float clickPosPercent = spikeBall.getClickRelPos().y;
		float timeSpan = 0;// = 接球时间+当前动画花费的时间
		getPlayer().forCastBallPos(clickPosPercent , out timeSpan);
		float animationClipPreTime = spikeBall.getAniPreTime();
		float rotateTimeInNextState = 0.3f;
		return Time.time + (timeSpan - animationClipPreTime - rotateTimeInNextState);
	}

}
