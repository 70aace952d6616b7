/*
 * Holds static integer settings for the level count, a time cap and score bonus values.
 */
using UnityEngine;

public class Constants
{
    public static int LEVELCOUNT = 4;
    public static int MAXTIME = 1200;

    public static int BESTCOLLECTIBLESCOREVALUE = 1000;
    public static int BESTDEATHSCOREVALUE = 1000;
    public static int BESTTIMESCOREVALUE = 2000;
    public static int COLLECTIBLEBONUS = 500;
    public static int DEATHBONUS = 500;
    public static int TIMEBONUS = 500;
}
