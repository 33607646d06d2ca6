/*
 * Tracks how much of a request body has arrived: il is the bytes read so far, maxl the expected
 * total and time1 the start time. From these it derives speed, remaining time, percentage and one
 * status line. myHttpModule fills il and maxl, keeps the object in the cache under the upload id,
 * and sets z to Complete when reading stops.
 */
using System;

public class jindu
{
    public enum zhuangtai { ReceivingData, Complete };

    public long il;
    public long maxl;
    public DateTime time1;
    public zhuangtai z;
	public jindu()
	{
        il = 0;
        maxl = 0;
        time1 = DateTime.Now;
        z = zhuangtai.ReceivingData;
    
    }
    public string getmaxlstring()
    {
        return zhuanhuan(maxl);
    }
    public string getnowstring()
    {
        return zhuanhuan(il);
    }
    /// <summary>
    /// Speed is bytes per whole elapsed second, using integer division. It is 1 before any byte
    /// arrives and il during the first second. For example, 3000000 bytes after 2.7 s is divided by
    /// 2, giving 1500000.
    /// </summary>
    public long getspeed()
    {
        if (il == 0)
            return 1;
        if ((DateTime.Now.Ticks - time1.Ticks) / TimeSpan.TicksPerSecond == 0)
            return il;
        return il / ((DateTime.Now.Ticks - time1.Ticks) / TimeSpan.TicksPerSecond);
    }
    public string getspeedstring()
    {
        return zhuanhuan(getspeed())+"/秒";
    }
    /// <summary>
    /// Remaining seconds are the bytes left divided by speed, e.g. 1000 left at 250 per second
    /// gives 4.
    /// </summary>
    public long getshenshi()
    {
        if (this.getspeed() == 0)
            return maxl - il;
        return (maxl - il) / this.getspeed();
    }
    public string getshenshistring()
    {
        long shenshi = getshenshi();
        string back = "";
        // Splits seconds into days, hours, minutes and seconds: 90061 gives 1 day, then 3661 gives
        // 1 hour, then 61 gives 1 minute, leaving 1 second.
        if (shenshi/60/60/24 >= 1)
        {
            back = back + (shenshi/60/60/24).ToString() + "天";
            shenshi = shenshi % (24 * 60 * 60);
        }
        if (shenshi /60/60 >= 1)
        {
            back = back + (shenshi /60/ 60).ToString() + "小时";
            shenshi = shenshi % (60 * 60);
        }
        if (shenshi / 60  >= 1)
        {
            back = back + (shenshi / 60).ToString() + "分钟";
            shenshi = shenshi % 60;
        }
        back = back + shenshi.ToString() + "秒";
        return back;
    }
    public string getbili()
    {
        // Integer percentage: il 512 of maxl 2048 gives 25%.
        return ((il * 100) / maxl).ToString() + "%";
    }
    public string getbiaozhun()
    {
        if (z == jindu.zhuangtai.Complete)
            return "上传完成，已转入服务端处理请稍候";
        return this.getnowstring() + "/" + this.getmaxlstring() + "  速度:" + this.getspeedstring() + "  剩余时间:" + this.getshenshistring();
    }

    /// <summary>
    /// Divides by 1024 while the result stays above 1, so 1536 gives 1.5KB, while exactly 1024
    /// stays "1024B". Beyond four steps no unit is appended.
    /// </summary>
    private string zhuanhuan(long liang)
    {
        double ji = liang;
        int len = 0;
        while (ji / 1024 > 1)
        {
            ji = ji / 1024;
            len++;

        }
        ji = System.Math.Round(ji, 2);
        string dw = "";
        if (len == 0)
            dw = "B";
        if (len == 1)
            dw = "KB";
        if (len == 2)
            dw = "MB";
        if (len == 3)
            dw = "GB";
        if (len == 4)
            dw = "TB";

        return ji.ToString() + dw;
    }
}
