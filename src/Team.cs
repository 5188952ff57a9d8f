/*
 * One side of the match: two players, a point and round tally, and the half of the court they
 * stand on. It sets player roles at each round start, alternating the server between rounds where
 * it serves. It also tracks consecutive touches from PlayerClickBall contact events, so other code
 * can ask who hit last and which touch types were used. A small keyed cache lets other code store
 * values per team.
 */
using UnityEngine;
using System.Collections;


public class Team : MatchBehavior {
	
	public static readonly Quaternion negativeFaceTo = Quaternion.Euler(0 , 0 , 0);
	public static readonly Quaternion positiveFaceTo = Quaternion.Euler(0 , 180 , 0);

	public static Quaternion getFaceTo(int whichPart){
		if(whichPart > 0){
			return positiveFaceTo;
		}
		return negativeFaceTo;
	}

	private int score;
	private int round;

	public Player player1;
	public Player player2;

	private int whichPartGround;

	public void addScore(){
		score ++;
	}
	public int getScore(){
		return score;
	}

	public void addRound(){
		round++;
	}
	public int getRound(){
		return round;
	}

	public int getWhichPartGround(){
		return whichPartGround;
	}

	protected override void Awake ()
	{
		base.Awake ();
		// Unity's Mathf.Sign returns 1 for zero, so the side is always 1 or -1, taken from
		// player1's z at Awake.
		whichPartGround = (int) Mathf.Sign(player1.transform.position.z);
	}

	private void Start () {
	}
	
	private void Update () {
	}

	public void restartBegin(){
		player1.restartBegin();
		player2.restartBegin();
		score = 0;
		round = 0;
		lastHitHandleRestart();
	}
	public void restartEnd(){
	}

	public Player getFriendPlayer(Player self){

		if(self == null){
			return null;
		}
		if(self.team != this){
			return null;
		}

		if(self == player1){
			return player2;
		}
		if(self == player2){
			return player1;
		}
		return null;
	}


    private int serveInTurnHint;

    public Player getPlayer(Player.PlayerRole role)
    {
        if (player1.getPlayerRole() == role)
        {
            return player1;
        }
        if (player2.getPlayerRole() == role)
        {
            return player2;
        }

        return null;

    }

	public Team getOppositeTeam(){
		return getMatch().getOppositeTeam(this);
	}

	public void beginRound(bool needServeBall , int roundCount){
		// Score resets only for a round count of 1.
		if(roundCount == 1){
			score = 0;
		}

		Player.PlayerRole role1 = Player.PlayerRole.MainPlayer;
		Player.PlayerRole role2 = Player.PlayerRole.AssistPlayer;
		if(!needServeBall){
			role1 = Player.PlayerRole.ToBeDecided;
			role2 = Player.PlayerRole.ToBeDecided;
		}else{
			// When serving, an even hint makes player2 the main player and an odd hint makes
			// player1 the main player, so the first serve goes to player2 and later serves
			// alternate.
			if(serveInTurnHint%2 == 0){
				role1 = Player.PlayerRole.AssistPlayer;
				role2 = Player.PlayerRole.MainPlayer;
			}
			serveInTurnHint ++;
		}

		player1.beginRound(needServeBall , role1);
		player2.beginRound(needServeBall , role2);
	}

	public void roundEnd(){
		clearRACount();
	}

	private Player lastHitBy;
	private int clickCount;

	private void lastHitHandleRestart(){
		lastHitBy = null;
		clickCount = 0;
	}

	private int responseAttackCount;

    private int[] clickType = new int[3]; 

	public void clickBallEventAdded(PlayerClickBall clickE){
		if(clickE == null){
			return;
		}
		if(clickE.clicker == null){
			return;
		}
		if(clickE.phase != PlayerClickBall.CONTACT){
			return;
		}
		
		Player clicker = clickE.clicker;

		if(clicker.team == this){

			// consider serve ball as not a click
			if(clickE.clickType == PlayerClickBall.SERVE){
				// A serve resets the count, so the serve itself becomes touch 1.
				clickCount = 0;
			}

			lastHitBy = clicker;
			clickCount ++;

			// Only the first touch of a possession raises the RA count, which roundEnd clears.
			if(clickCount == 1){
				increaseRACount();
			}

			int index = clickCount - 1;
			// Touches beyond the third are logged and not stored.
			if(index >= 0 && index < 3){
				clickType[index] = clickE.clickType;
			}else{
				Debug.Log("invalid index: "+index + "clicker.name:" + clicker.name + "clickCount:"+clickCount +" clickE:"+clickE);
			}
		}else{
			// Any opposing touch ends this team's possession.
			lastHitBy = null;
			clickCount = 0;
		}
	}


	/// <summary>
	/// clickCount is 1-based: with two touches, getClickType(2) returns clickType[1], while 0 or 3
	/// returns -1.
	/// </summary>
	public int getClickType(int clickCount){
		if(this.clickCount <= 0){
			return -1;
		}
		if(clickCount <= 0 || clickCount > this.clickCount){
			return -1;
		}

		if(this.clickCount >= clickCount){
			return clickType[clickCount - 1];
		}
		return -1;
	}

	public int getClickCount(){
		return clickCount;
	}

	public Player getLastHitPlayer(){
		return lastHitBy;
	}

	private void increaseRACount(){
		responseAttackCount++;
	}
	
	public int getRACount(){
		return responseAttackCount;
	}
	
	private void clearRACount(){
		responseAttackCount = 0;
	}

    private Hashtable valueContainer = new Hashtable();
	public void addCacheValue(object key , object value){
		// An existing key is removed first, so adding replaces the value instead of throwing;
		// getCacheValue gives null for an absent key.
		if(valueContainer.ContainsKey(key)){
			removeCacheValue(key);
		}
		valueContainer.Add(key , value);
	}

	public void removeCacheValue(object key){
		valueContainer.Remove(key);
	}

	public object getCacheValue(object key){
		return valueContainer[key];
	}
}
