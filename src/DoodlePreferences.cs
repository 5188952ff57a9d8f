/*
 * Lazily loads player values from PlayerPrefs: a sale end time in ticks, an on-sale purchase count
 * and a coin count. When firstOpen is missing or 1, the sale end is set to now plus two days and
 * stored. Later launches parse the stored string and fall back to a new two-day window if parsing
 * fails. Getters and setters call init first when needed.
 */
using System;
using UnityEngine;

public class DoodlePreferences
{
	/// <summary>
	/// Ticks per day: 86,400 seconds times 10,000,000 ticks per second.
	/// </summary>
	public const long DAY = 864000000000L;
	private static bool initiliazed=false;
	public static bool isFirstOpen = false;
	private static long timeOnSale=0;
	private static int OnSaleBuyCount = 0;
    private static int userCoins = 0;
	
	public static long GetTimeOnSaleLeft()
	{
		// Divides ticks by 10,000,000 to get whole seconds; the result goes negative once the sale
		// has ended.
		return (timeOnSale-DateTime.Now.Ticks)/10000000L;
	}
	
	public static void init(){
		if(initiliazed==true)
		{
			return ;
		}
		initiliazed=true;
		
		isFirstOpen = PlayerPrefs.GetInt("firstOpen", 1) == 1 ;
		if(isFirstOpen)
		{
			 timeOnSale=DateTime.Now.Ticks+2*DAY;
			PlayerPrefs.SetString("timeOnSale",timeOnSale.ToString());
			PlayerPrefs.SetInt("firstOpen",0);
		}else{
			try{
				timeOnSale=Int64.Parse(PlayerPrefs.GetString("timeOnSale"));
			}catch(Exception e)	{
				Debug.Log(e.StackTrace);
					timeOnSale=DateTime.Now.Ticks+2*DAY;
				PlayerPrefs.SetString("timeOnSale",timeOnSale.ToString());
				
			}
			
		}
		OnSaleBuyCount = PlayerPrefs.GetInt("OnSaleBuyCount",0);
        userCoins = PlayerPrefs.GetInt("UserCoins", 0);
	}
	
	public static int GetOnSaleBuyCount()
	{
		if(!initiliazed){
			init();
		}
		return OnSaleBuyCount;
	}
	
	public static void SetOnSaleBuyCount(int count)
	{
		if(!initiliazed){
			init();
			
		}
		// The new count is written to PlayerPrefs at once, not deferred.
		OnSaleBuyCount = count;
		PlayerPrefs.SetInt("OnSaleBuyCount",OnSaleBuyCount);
	}

    public static int GetUserCoins()
    {
        if (!initiliazed)
        {
            init();
        }
        return userCoins;
    }

    public static void SaveCoins()
    {
        if (!initiliazed)
        {
            init();

        }
        PlayerPrefs.SetInt("UserCoins", userCoins);
    }
}
