using UnityEngine;
using System;

/// <summary>
/// Interpolation.
/// </summary>
public class Interpolation{

	public static float power2(float progress){
		return progress * progress;
	}


	public delegate float InterFun(float progress);

	public class Power2{
		private float a = 0;
		private float b = 0;
		private float c = 0;

		public Power2(){
		}
		
		/// <summary>
		/// Fits y = a*x^2 + b*x + c through both points with slope point2Tan at point2.
		/// </summary>
		public void init(Vector2 point1, Vector2 point2, float point2Tan){
			getPower2ABC(point1, point2, point2Tan, out a, out b, out c);
		}
		
		public float interFun(float progress){
			return a * progress * progress + b * progress + c;
		}
	}

	/// <summary>
	/// Gets the phase power2.
	/// </summary>
	/// <returns>
	/// The phase power2.
	/// </returns>
	/// <param name='run1Time'>
	/// Run1 time.
	/// </param>
	/// <param name='run2Time'>
	/// Run2 time.
	/// </param>
    public static InterFun getPhasePower2(float run1Time, float run2Time, float joinTan) {
        float xRun1Run2 = run1Time / (run1Time + run2Time);
        return getPhasePower2(xRun1Run2, joinTan);
    }

    /// <summary>
    /// Gets the phase power2.
    /// </summary>
    /// <returns>
    /// The phase power2.
    /// </returns>
    /// <param name='xRun1Run2'>
    /// X run1 run2.
    /// </param>
    public static InterFun getPhasePower2(float xRun1Run2, float joinTan){

        // At 0 or 1 one phase would take no time and the split formulas would divide by zero, so a
        // single curve from (0,0) to (1,1) is used.
        xRun1Run2 = Mathf.Clamp01(xRun1Run2);
        //把run1, run2分配的时间压缩到0
        if (MathU.fEqual(xRun1Run2, 0) || MathU.fEqual(xRun1Run2, 1)) {
            Power2 power2 = new Power2();
            power2.init(new Vector2(0, 0), new Vector2(1, 1), joinTan);
            return power2.interFun;
        }

        TwoPhasePower2 twoPhase = new TwoPhasePower2();
        twoPhase.init(xRun1Run2, joinTan);
        return twoPhase.interFun;
    }

    /// <summary>
    /// Gets the phase power2.
    /// </summary>
    /// <returns>
    /// The phase power2.
    /// </returns>
    /// <param name='idleTime'>
    /// Idle time.
    /// </param>
    /// <param name='run1Time'>
    /// Run1 time.
    /// </param>
    /// <param name='run2Time'>
    /// Run2 time.
    /// </param>
    /// <param name='idleMovePercent'>
    /// the sart and end x/y are not equal, they should satisfy 
    /// with one restricted: Math.atan(idleMovePercent/idleTime) + Math.atan((1 - idleMovePercent) / (1 - xStartRun1))
    /// = 90 degree
    /// </param>
    public static InterFun getPhasePower2(float idleTime, float run1Time, float run2Time, float idleMovePercent) {
        Vector2 xStartXrun1 = new Vector2();
        float xRun1Run2 = 0;

        // Splits 0..1 in proportion to the three durations. For example, times 1, 2, 1 give
        // boundaries at 0.25 and 0.75.
        float totalTime = idleTime + run1Time + run2Time;
        xStartXrun1.x = idleTime / totalTime;
        xStartXrun1.y = idleMovePercent;

        xRun1Run2 = (idleTime + run1Time) / totalTime;

        TriPhasePower2 triPhase = new TriPhasePower2();
        triPhase.init(xStartXrun1, xRun1Run2);
        return triPhase.interFun;
    }

    /// <summary>
    /// Two parabolas that meet at (x, x) with the same slope joinTan. One is anchored at 0 and the
    /// other at 1.
    /// </summary>
    public class TwoPhasePower2{
        private Power2 run1;
        private Power2 run2;
        private float xRun1Run2;

        public TwoPhasePower2(){

        }

        public void init(float xRun1Run2, float joinTan) {
            run1 = new Power2();
            run1.init(new Vector2(0, 0), new Vector2(xRun1Run2, xRun1Run2), joinTan);
            run2 = new Power2();
            run2.init(new Vector2(1, 1), new Vector2(xRun1Run2, xRun1Run2), joinTan);

            this.xRun1Run2 = xRun1Run2;
        }

        public float interFun(float progress) {
            // The join point belongs to the second curve. Both curves give the same value there.
            if (progress < xRun1Run2) {
                return run1.interFun(progress);
            } else {
                return run2.interFun(progress);
            }
        }
    }

    /// <summary>
    /// The below property has relationship, one used reduce the other also need reduce
    /// otherwise overspread
    /// </summary>
    public class TriPhasePower2{
    	private Power2 start;
    	private float xStartRun1;
    	
    	private Power2 run1;
    	private float xRun1Run2;
    	
    	private Power2 run2;

        public TriPhasePower2()
        {

        }

        public void init(Vector2 startEnd, float xRun1Run2) {
            xStartRun1 = startEnd.x;
            this.xRun1Run2 = xRun1Run2;
    		//get middle line tan 
    		float atan1 = Mathf.Atan2(startEnd.y, startEnd.x);
    		float atan2 = Mathf.Atan2(1 - startEnd.y, 1 - startEnd.x);

    		float atanAvg = Mathf.Tan((atan1 + atan2) / 2);
    		start = new Power2();
    		start.init(new Vector2(0, 0), startEnd, atanAvg);

            Vector2 run1StartPoint = new Vector2(xRun1Run2, 0);
            //calcu y use (1-y) / (1-x) = (y-y1) / (x-x1), but y-y1 constant
            run1StartPoint.y = (1 - startEnd.y) / (1 - startEnd.x) * (xRun1Run2 - startEnd.x) + startEnd.y;

            run1 = new Power2();
            run1.init(run1StartPoint, startEnd, atanAvg);

    		float a = 0;
    		float b = 0;
    		float c = 0;
    		getPower2ABC(run1StartPoint, startEnd, atanAvg, out a, out b, out c);

            run2 = new Power2();
    		//the run2 restricted tan must equal to 2a * x + b; with no run1 phase, run2 starts at startEnd with atanAvg
            float tan = MathU.fEqual(xRun1Run2, xStartRun1) ? atanAvg : 2 * a * run1StartPoint.x + b;

            run2.init(new Vector2(1, 1), run1StartPoint, tan);
        }

    	public float interFun(float progress){
    		if(progress < xStartRun1){
    			return start.interFun(progress);
    		}else if(progress < xRun1Run2 || MathU.fEqual(xRun1Run2, 1)){
    			// with no run2 phase, run1 ends at (1, 1)
    			return run1.interFun(progress);
    		}else{
    			return run2.interFun(progress);
    		}
    	}
    }

	
	public static void getPower2ABC(Vector2 p1, Vector2 p2, float point2Tan, out float a, out float b, out float c) {
	    float p1X = p1.x;
	    float p1Y = p1.y;
	    float p2X = p2.x;
	    float p2Y = p2.y;
	    float p2Tan = point2Tan;
	
		float tempA = p1Y - p2Y;
		float tempB = p1X - p2X;
		// Solved from y1 = a*x1^2 + b*x1 + c and the slope 2a*x2 + b = tan at x2. If p1.x equals
		// p2.x this divides by zero.
		a = tempA / (tempB * tempB) - p2Tan / tempB;
		b = p2Tan - 2 * a * p2X;
		c = p1Y - a * p1X * p1X - b * p1X;
		
	}

}
