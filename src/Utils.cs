/*
 * Builds one string listing every frame of the current call stack and logs it in a single
 * Debug.Log call.
 */
using UnityEngine;

public class Utils : MonoBehaviour {

    public static void printStackInfo()
    {
        string outPut = string.Empty;
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();//创建调用堆栈      
        System.Diagnostics.StackFrame[] sfs = stackTrace.GetFrames();//得到当前的堆栈信息   
       
        System.Diagnostics.StackFrame sf = null;
        outPut += "stackInfo--> total:" + sfs.Length + "frames \n";
        for (int i = 0; i < sfs.Length; i++)
        {
            sf = sfs[i];
            // Without debug symbols the file name may come back null and the line and column as
            // zero.
            outPut += string.Format("{0} {1} {2} {3}\r\n", sf.GetFileName(), sf.GetFileLineNumber(), sf.GetFileColumnNumber(), sf.GetMethod().ToString());
        }
        Debug.Log(outPut);
    }


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
