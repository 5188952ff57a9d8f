/*
 * Score number tween that sets a half-second duration and tween group 1 at start.
 */
using UnityEngine;

public class ScoreTweener : TweenNumberText {
	//引用
	
	protected override void Start () {
		//它引用的对象之间，有联系
		duration = 0.5f;
		tweenGroup = 1;
	}
}
