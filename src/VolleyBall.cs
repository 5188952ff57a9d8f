using UnityEngine;

/// <summary>
/// Base for the match ball. Eases the trail length toward a target, keeps the shadow under the
/// ball, and turns collisions into pooled hit events.
/// </summary>
public class VolleyBall : MatchBehavior {

    protected TrailRenderer trailRender;
    public GameObject shadow;
    private float desireTrailTime;
    private float trailTimeSpeed;
    public static readonly float BALL_RADIUS = 0.105f;
    private int lastClickType;

	protected void setDesireAndSpeed(float desireTime, float trailSpeed){
		desireTrailTime = desireTime;
		trailTimeSpeed = trailSpeed;
	}

	/// <summary>
	/// Steps the trail time toward desireTrailTime at trailTimeSpeed per second. If a step crosses
	/// the target, it snaps to it. For example, time 0.4, target 0, speed 4 and dt 0.2 gives -0.4,
	/// which snaps to 0.
	/// </summary>
	public void updateTrailTime(float deltaTime){
		if (trailRender == null) {
			return ;
		}

		float currentTrailTime = trailRender.time;
		if(!MathU.fEqual(currentTrailTime, desireTrailTime)){
			
			float curOff = currentTrailTime - desireTrailTime;
			//move to desire time
			if(currentTrailTime > desireTrailTime){
				currentTrailTime -= trailTimeSpeed * deltaTime;
			}else{
				currentTrailTime += trailTimeSpeed * deltaTime;
			}

			float finalOff = currentTrailTime - desireTrailTime;
			//left and right sidie if corss 0, so set to equal
			if(finalOff * curOff < 0){
				currentTrailTime = desireTrailTime;
			}
			
			trailRender.time = currentTrailTime;
		}
	}

    private void Start()
    {
        // The trail is only fetched and enabled on phones above level 0. Below that trailRender
        // stays null and updateTrailTime does nothing.
        if (GlobalDefine.PhoneLevel > 0)
        {
            trailRender = GetComponent<TrailRenderer>();
            trailRender.enabled = true;
        }
    }
	
	/// <summary>
	/// Begins first restart, use in before interact with player
	/// example hide the ball, set ball position to override logic
	/// </summary>
	public void restartBegin() {
		
		//hide the model
		setVisible(false);

		//if need set up pos vel to avoid other logic confilt
		rigidbody.position = new Vector3(0.0f, 0.4f, 10.0f);
		rigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	/// <summary>
	/// Ends the after restart, use when ready for serve
	/// example reset state 
	/// </summary>
	public void restartEnd() {
		
	}
	
	/// <summary>
	/// Applies the force to ball from servee.
	/// </summary>
	/// <param name='force'>
	/// Force.
	/// </param>
	public void applyForceToBall(Vector3 force) {
	
	}

    private void Update()
    {
		updateTrailTime(Time.deltaTime);
		
		Match match = getMatch();
		bool isPlay = match.getMatchState() == Match.MatchState.IsPlaying;

		if (isPlay)
		{
			// If the ball has fallen below y = -1 during play and is still dropping, it is moved
			// back onto the court at rest.
			if (rigidbody.position.y < -1f)
			{
				if (rigidbody.velocity.y < 0)
				{
					rigidbody.position = new Vector3(0, 1, -10);
					rigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
		}

	
		updateShadow();
	}

	private void updateShadow(){
		Vector3 position = shadow.transform.position;
		Vector3 localScale = shadow.transform.localScale;
		position.x = this.transform.position.x;
		position.z = this.transform.position.z;
		shadow.transform.position = position;
		// The scale shrinks linearly from 1.6 as the ball's y rises above 2 and is clamped
		// to [0.03, 1.6]. For example, y = 4.5 gives 1.6 * 0.5 = 0.8.
		float shadowScale = Mathf.Clamp(1.6f * (1 - (this.transform.position.y - 2) / 5), 0.03f, 1.6f);
		// The shadow is hidden by scaling it to zero whenever the match is not playing.
		if (match.getMatchState() != Match.MatchState.IsPlaying)
		{
			shadowScale = 0f;
		}

		localScale = Vector3.one * shadowScale;
		shadow.transform.localScale = localScale;
	}

    public void setVisible(bool visible)
    {
        getModel().GetComponent<MeshRenderer>().enabled = visible;
        shadow.GetComponent<MeshRenderer>().enabled = visible;

        //reset trail
        TrailRenderer render = GetComponent<TrailRenderer>();
        // Setting the trail time to 0 clears the drawn trail, so showing or hiding the ball never
        // leaves a streak behind.
        render.time = 0;
    }

    public bool isVisible()
    {
        return getModel().GetComponent<MeshRenderer>().enabled;
    }

    public GameObject getModel()
    {
        return transform.GetChild(0).gameObject;
    }

	/// <summary>
	/// Rises up the ball by hand, use for ball restserve
	/// </summary>
	/// <param name='player'>
	/// Player.
	/// </param>
	public void riseByHand(Player player) {

		PositionTracker handTracker = player.leftHandTracker;
		// Male players hold the ball in the right hand, everyone else in the left.
		if (player.getGender() == Player.MALE) {
			handTracker = player.rightHandTracker;
		}else {
			handTracker = player.leftHandTracker;
		}

        if (null != trailRender)
            trailRender.time = 0;

        // The ball is lifted by one radius so it rests on top of the hand point instead of its
        // centre sitting in it.
        Vector3 pos = handTracker.getWorldPos() + new Vector3(0, BALL_RADIUS, 0);
		
		transform.position = pos;
		rigidbody.velocity = new Vector3(0, 0, 0);

		if(!isVisible()){
			setVisible(true);
		}

		// A target of 0 at speed 1000 collapses the trail almost at once while the ball is held.
		setDesireAndSpeed(0f, 1000f);

	}

	/// <summary>
	/// Frees the regin by hand, use when local player click hand
	/// just do effect, or set vel
	/// </summary>
	/// <param name='vel'>
	/// Vel.
	/// </param>
	public void freeByHand(Vector3 vel) {
		rigidbody.velocity = vel;
	}

	/// <summary>
	/// Clicks the out by hand, use when hand palm push forward
	/// </summary>
	/// <param name='vel'>
	/// Vel.
	/// </param>
	public void clickOutByHand(Vector3 vel) {

		rigidbody.velocity = vel;

		//set ball rotate
		Vector3 angularVel = new Vector3();
		// Spin about x follows forward speed, plus a small random wobble on y and z.
		angularVel.x = vel.z * 2 + rigidbody.angularVelocity.x;
		angularVel.y = MathU.randF(-1, 1);
		angularVel.z = MathU.randF(-1, 1);
		rigidbody.angularVelocity = angularVel;

		// The trail grows toward 0.4 at 4 per second, so it reaches full length in about 0.1 s.
		setDesireAndSpeed(0.4f, 4);

       
    }

	
	/// <summary>
	/// Begins the round, use when round begin
	/// </summary>
	public void beginRound() {
	
	}
	
	/** the below are ball position and velocity, use to debug or calcu*/
	
	private void OnCollisionEnter(Collision theObject){
        if (!isVisible())
        {
            return;
        }

		// The event is taken from the pool. If it turns out not to be a floor hit it is returned
		// below, so it does not leak.
		BallHitBarrier ballHit = Pools.obtain(typeof(BallHitBarrier)) as BallHitBarrier;
		ballHit.hitPosition = transform.position;
		ballHit.hitType = BallHitBarrier.INVALID;
			
		if (theObject.gameObject == match.floor) {
			ballHit.hitType = BallHitBarrier.HIT_FLOOR;

			//set attract near bounds
			if(rigidbody.velocity.y > 0){
				Vector3 v = rigidbody.velocity;
				v.y = 0;
				rigidbody.velocity = v;
			}
		}

        if (theObject.gameObject == this.match.groundDivider)
        {
            if (rigidbody.velocity.y > 0)
            {
                Vector3 v = rigidbody.velocity;
                v.y = 0;
                rigidbody.velocity = v;
            }
        }

        if (ballHit.hitType != BallHitBarrier.INVALID) {
			match.addMatchEvent(ballHit);
			// desireTrailTime / 1 keeps the current target as the speed, so the trail empties in
			// about one second.
			setDesireAndSpeed(0f, desireTrailTime / 1f);

			//reduct vel
			Vector3 v = rigidbody.velocity;
			// Horizontal speed is cut to a fifth on the floor, so the ball stops rolling quickly.
			v.x /= 5;
			v.z /= 5;
			rigidbody.velocity = v;
		} else {
			Pools.recycle(ballHit);
		}
	}
	
	private void OnCollisionStay(Collision theObject){
	
		if(theObject.gameObject == this.match.groundDivider){
			// A ball that has come to rest on the divider is lifted to local y 0.5 so it does not
			// stay stuck there.
			if(rigidbody.velocity.magnitude <= 0.01f){
				gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, 0.5f, gameObject.transform.localPosition.z);
			}
		}
	}

    #region last click event

		/// <summary>
		/// Receives the ball click event, summy event
		/// thi flag use to hit team size = 1
		/// </summary>
		/// <param name="clickEvent">Click event.</param>
		public void clickBallEventAdded(PlayerClickBall clickEvent) {
			// A null event leaves the last click type unchanged.
			if (clickEvent == null) {
				return ;
			}
	
			lastClickType = clickEvent.clickType;
		}
	
		public int getLastClickType() {
			return lastClickType;
		}
		#endregion last click event
	

    /// <summary>
    /// Gets the fly vel over net.
    /// Use movement formula x = v0 * t + 1/2 * a * t^2 and 2 * a * x = v^2 - v0^2 to calcu forward velocity on x/z axis
    /// Use v = v0 + a*t to calcu orign velocity on y axis
	/// tween summy funciton.
    /// </summary>
    /// <returns>
    /// The fly velocity over net.
    /// </returns>
    /// <param name='clickZ'>
    /// Click Z.
    /// </param>
    /// <param name='heightOverNet'>
    /// Height over net.
    /// </param>
    /// <param name='deltaX'>
    /// deltaX, x axis offset.
    /// </param>
    /// <param name='deltaZ'>
    /// Delta Z, z axis offset(wide of net).
    /// </param>
    public static Vector3 getFlyVelOverNet(float clickZ, float heightOverNet, float deltaX, float deltaZ) {
		// k scales a parabola through the click point (z = 0) and clickZ + deltaZ, so that
		// heightOverNet is reached. netZ is the midpoint of that span.
		float k = heightOverNet / (clickZ * (clickZ + deltaZ));
		float netZ = clickZ + deltaZ / 2;
		float maxHeightAddedYVel = k * (netZ - clickZ) * (netZ - clickZ - deltaZ);
		//2 * a * x = v^2 - v0^2  => v = sqart(2 * a * x) (initial velocity set zero)
		float overYVel = Mathf.Sqrt(Mathf.Abs(2 * maxHeightAddedYVel / Consts.ACCEL));
		
		//v = v0 + a*t  calcu orign velocity on y axis
		float underYVel = -overYVel * Consts.ACCEL;
		// The flight lasts 2 * overYVel, so the horizontal speed covers deltaX and deltaZ in that
		// time.
		float zVel = deltaZ / (2 * overYVel);
		float xVel = deltaX / (2 * overYVel);
		

		return new Vector3(xVel, underYVel, zVel);
	}

	/// <summary>
	/// Gets the velocity from a postion to another
	/// </summary>
	/// <returns>
	/// The fly form to.
	/// </returns>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='distance'>
	/// Distance.
	/// </param>
	public static Vector3 getFlyVel(float height, float distance) {
		return getFlyVel(height, 0f, distance);
	}
	
	/// <summary>
	/// Gets the velocity from a postion to another
	/// </summary>
	/// <returns>
	/// The fly form to.
	/// </returns>
	/// <param name='height'>
	/// max height.
	/// </param>
	/// <param name='disX'>
	/// x distance.
	/// </param>
	/// <param name='disZ'>
	/// z distance
	/// </param>
	public static Vector3 getFlyVel(float height, float disX, float disZ) {

		// k is the total flight time of an arc with peak height h: t = sqrt(8h / g). For example,
		// h = 1.25 and ACCEL = -10 gives k = 1, y = 5, and x and z equal to the distances.
		float k = Mathf.Sqrt(height * 8 / -Consts.ACCEL);
		return new Vector3{
			x = disX / k
			, y = k / 2 * -Consts.ACCEL
			, z = disZ / k
		};
	}
}
