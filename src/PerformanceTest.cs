using UnityEngine;
using System;

public class PerformanceTest {
	
	/// <summary>
	/// Logs the wall time each delegate takes over ten million calls.
	/// </summary>
	public static void test(Fun[] funs) {
		foreach (Fun fun in funs) {
			TimeSpan time = compute(fun);
			Debug.Log("performaceTest:" + fun.Method.Name + " fun: " + time);
		}
	}
	
	private static TimeSpan compute(Fun fun) {
		// DateTime.Now has coarse resolution, so only large differences are meaningful.
		DateTime start= DateTime.Now;
		for (long i = 0; i < 10000000; i++) {
			float value = i;
			//the method called there.
			fun(value);
		}
		DateTime end = DateTime.Now;
		return end - start;
	}

	//the method is passed in
	public static float mutl(float value) {
		//do other things
		//you can change your method here
		return value;
	}
	
	public delegate float Fun(float value);
}
