/// <summary>
/// Moves a teammate into a support spot facing the active teammate and, when a friendly touch event
/// arrives, switches to a spike, set or block depending on that event. After idle breath, the
/// player keeps the current x and gets a new z. Otherwise the player runs toward the teammate.
/// </summary>
public class AssistReceiveBall:PlayerState
{
	public AssistReceiveBall(PlayerStates m) : base(m)
	{
	}

	public override void enterState ()
	{
		base.enterState ();
		Player self = getPlayer();
		Player activeR = self.getFriendPlayer();
		UnityEngine.Vector3 activeP = activeR.transform.position;
		UnityEngine.Vector3 selfP = self.transform.position;
		UnityEngine.Vector3 sub = activeP - selfP;
		UnityEngine.Vector3 norm = sub.normalized;
		//移动到直线方向前场的位置上区
		UnityEngine.Vector3 standPos;
		standPos = new UnityEngine.Vector3();
		if(getPlayerStates().getLastStateIndex() == PlayerStates.IdleBreathInt )
		{
			//蹲在本方场地某处,//准备个点， 接虚的球,移动的球, 向己方场地中线方向移动一点距离
			standPos = selfP;
			standPos.z = MathU.randF(1f,2f) * self.getWhichPartGround(); 
		}else
		{
			float offDist = MathU.randF(5f,6f);
			// The run is 5–6 units but stops 0.4 short of the teammate; for example, a teammate 3
			// units away gives 2.6.
			offDist = UnityEngine.Mathf.Clamp(offDist,-1,sub.magnitude -0.4f);//允许往 对方 移动，被上面球员接球
			standPos = (selfP + norm * offDist);
		}
		// The player faces the teammate from the new spot, not from the current one.
		UnityEngine.Quaternion backRotation = UnityEngine.Quaternion.LookRotation(activeP - standPos);

		float runSpeed = self.getRawRunSpeed();
		float rotateSpeed = self.getRawRotateSpeed();
		float runDelayTime;
		runDelayTime = MathU.randF(0.1f,0.3f);
		fixRunSpeedInNextRun(0.35f);
		runTo(self,runSpeed,rotateSpeed,standPos,backRotation, 
		      runToCallBack,true,null,runDelayTime);
	}
	
	public override void update()
	{		
		base.update();
	}
	
	protected override void assistPlayerPreHandleEvent(MatchEvent e)
	{
		//检测友军
		PlayerClickBall clickEvent = e as PlayerClickBall;
		// Touches by the other team are ignored.
		if( clickEvent != null && clickEvent.clicker.team == getPlayer().team  )
		{
			PlayerStates sts = this.getPlayerStates();
			// A touch meant for the partner leads to a spike when it is a bonus and to a set
			// otherwise; any other friendly touch leads to a block.
			if(clickEvent.intentForPartner())
			{
				//补救性动作
				if(clickEvent.getIsBonus())
				{	//快球没有起到作用， 必须爆扣
					sts.switchState(PlayerStates.SpikeBall);
				}
				else
				{	//有可以起到结束对方的理由， 传球
					sts.switchState(PlayerStates.SetUpBall);
				}
			}else
			{	//补救性防守拦截动作
				sts.switchState(PlayerStates.BlockBall);
			}
		}
	}
	
	private void runToCallBack()
	{
		getPlayer().getAnimation().CrossFade(IdleBreath.ANI_BREATH );
	}
}
