/*
 * Reads multipart request bodies itself in BeginRequest, chunk by chunk. It keeps a jindu in the
 * cache under the form's UploadID so other requests can show progress, appends the AttachFile data
 * to class1.save plus the id plus ".7" and keeps the rest of the body in memory. It then puts that
 * shortened body into private fields of the ISAPI worker request, so ASP.NET parses the form
 * without the file data. The id travels in the "id" response cookie: on Error the temporary file
 * is deleted, and EndRequest deletes it when empty or not marked Complete.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using System.Reflection;

public class myHttpModule : IHttpModule
{
    public myHttpModule()
    {
   
    }
    void  IHttpModule.Dispose()
    {
     
    }
    void  IHttpModule.Init(HttpApplication context)
    {
        context.BeginRequest += new EventHandler(context_BeginRequest);
        context.Error += new EventHandler(context_err);
        context.EndRequest += new EventHandler(context_end);
    }
    void context_err(object sender, EventArgs e)
    {
        publicclass class1 = new publicclass();
        HttpApplication app = (HttpApplication)sender;
        string m_Id = "";
        try
        {
            // Any exception here, such as a missing cookie value, is ignored.
            m_Id = app.Response.Cookies["id"].Value;
            File.Delete(class1.save + m_Id + ".7");
        }
        catch (Exception)
        {

        }
       
    }
    void context_end(object sender, EventArgs e)
    {
        publicclass class1 = new publicclass();
        HttpApplication app = (HttpApplication)sender;
        string m_Id = "";
        try 
        {
            m_Id = app.Response.Cookies["id"].Value;
            FileInfo file1 = new FileInfo(class1.save + m_Id + ".7");
            // An empty file is removed first; the progress check below then removes unfinished
            // uploads. A null or expired cache entry throws and lands in the empty catch.
            if (file1.Length == 0)
            {
                File.Delete(class1.save + m_Id + ".7");
            }
            jindu jinduinfo;
            jinduinfo = (jindu)app.Context.Cache[m_Id.Trim()];
            if (jinduinfo.z != jindu.zhuangtai.Complete)
            {
                File.Delete(class1.save + m_Id + ".7");
            }
            file1 = null;
        }
        catch (Exception)
        {

        }
    }

    void context_BeginRequest(object sender, EventArgs e)
    {
        publicclass class1 = new publicclass();
        HttpApplication app = (HttpApplication)sender;
        IServiceProvider provider = HttpContext.Current;
        /* 获得组件 方便读取 */
        HttpWorkerRequest workerRequest =
        (HttpWorkerRequest)provider.GetService(typeof(HttpWorkerRequest));
        // Requests that are not multipart pass through untouched.
        if (app.Request.ContentType.IndexOf("multipart/form-data") < 0)
        {
            /* 如果是不是文件上传 则跳过*/
            return;
        }
        /* 实例化自动处理的类 */
        jindu jinduinfo = new jindu();

        if (workerRequest.GetKnownRequestHeader(HttpWorkerRequest.HeaderContentLength) == null)
            return;
        jinduinfo.maxl = int.Parse(workerRequest.GetKnownRequestHeader(HttpWorkerRequest.HeaderContentLength));
        // Bodies without a Content-Length, or larger than class1.maxRequestLength times 1024, are
        // left to the normal pipeline.
        if (jinduinfo.maxl > class1.maxRequestLength * 1024)
        {
            return;
        }
        string s = string.Empty;
        // Reads in chunks of 8192 bytes. ReadEntityBody overwrites byteLength with the count
        // actually read, and that count is then used for the next buffer.
        int byteLength = (4 * 1024) * 2;

        long iStartIndex = 0;
        /* 上传的最大值 可以根据现有情况修改 但不要大于32位指*/
        long iEndIndex = jinduinfo.maxl;
        byte[] bs;
        // Bytes IIS has already preloaded go into End first and are counted in il.
        bs = workerRequest.GetPreloadedEntityBody();
        byte[] End = null;
        if (bs != null)
        {
            End = lianjiebyte(End, bs);
            jinduinfo.il = bs.Length;
        }
        bs = new byte[byteLength];
        string m_Id = null;
        FileStream fs = null;
        do
        {
            /* 判断是否能处理 */
            if (workerRequest.IsClientConnected())
            {
                /* 一次读取若干单元 */
                if ((byteLength = workerRequest.ReadEntityBody(bs, byteLength)) == 0 && jinduinfo.il < jinduinfo.maxl)
                    return;
            }
            /* 存储流（只存本次读到的字节） */
            End = lianjiebyte(End, subbyte(bs, 0, byteLength));
            // The whole buffer is decoded as ASCII again on every chunk, one char per byte, so
            // indices found in s are also byte offsets in End.
            s = System.Text.Encoding.ASCII.GetString(End);
            jinduinfo.il = jinduinfo.il + byteLength;
            // The UploadID marker is 19 characters long and the id takes 36 more. Requiring the
            // marker to start at least 55 characters before the end means the whole id is already
            // in the buffer.
            if (m_Id == null && s.IndexOf("name=\"UploadID\"\r\n\r\n") <= s.Length - 55 && s.IndexOf("name=\"UploadID\"\r\n\r\n") != -1)
            {
                string uploadId = s.Substring(s.IndexOf("name=\"UploadID\"\r\n\r\n") + 19, 36);
                if (uploadId.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
                {
                    m_Id = uploadId;
                    // The temporary file is created empty, or truncated, as soon as the id is
                    // known.
                    fs = new FileStream(class1.save + m_Id + ".7", FileMode.Create);
                    fs.Close();
                }
            }
            // File bytes are written only once an id exists and while this chunk lies at or after
            // the file data start and within the end position.
            if (m_Id != null && jinduinfo.il - byteLength >= iStartIndex && jinduinfo.il <= iEndIndex)
            {
                // The file data start is after name="AttachFile", then its Content-Type header,
                // then the blank line, plus 4 for the "\r\n\r\n".
                if (iStartIndex == 0 && s.IndexOf("name=\"AttachFile\"") != -1)
                {
                    iStartIndex = s.IndexOf("name=\"AttachFile\"");
                    if (s.IndexOf("Content-Type", (int)iStartIndex) != -1)
                    {
                        iStartIndex = s.IndexOf("Content-Type", (int)iStartIndex);
                        if (s.IndexOf("\r\n\r\n", (int)iStartIndex) < s.Length - 4 && s.IndexOf("\r\n\r\n", (int)iStartIndex) != -1)
                        {
                            iStartIndex = s.IndexOf("\r\n\r\n", (int)iStartIndex) + 4;
                        }

                    }
                }
                if (iStartIndex > 0)
                {
                    // The boundary is "\r\n" plus the first line of the buffer, e.g.
                    // "\r\n------abc" for a body that starts "------abc\r\n". The first line is
                    // kept because bytes are only ever removed from iStartIndex onward.
                    if (s.IndexOf(GetMultipartBoundary(s), (int)iStartIndex) != -1)
                    {
                        iEndIndex = s.IndexOf(GetMultipartBoundary(s), (int)iStartIndex);
                    }
                    // If no closing boundary has been found yet, everything up to End minus the
                    // boundary length is written. The kept tail lets a boundary split across two
                    // chunks still be matched, and iEndIndex is reset to maxl for the next pass.
                    if (iEndIndex == jinduinfo.maxl)
                    {
                        iEndIndex = End.Length - GetMultipartBoundary(s).Length;
                        bs = subbyte(End, iStartIndex, iEndIndex - iStartIndex);
                        // The written bytes are cut out of End, so End keeps the headers, other
                        // fields and the unwritten tail, and iStartIndex remains where the next
                        // file bytes will start.
                        End = _subbyte(End, iStartIndex, iEndIndex - iStartIndex);
                        iEndIndex = jinduinfo.maxl;
                    }
                    else
                    {
                        bs = subbyte(End, iStartIndex, iEndIndex - iStartIndex);
                        End = _subbyte(End, iStartIndex, iEndIndex - iStartIndex);
                    }
                    /* 将当前的取到的进行计算储存 */
                    if (bs != null)
                    {
                        fs = new FileStream(class1.save + m_Id + ".7", FileMode.Append);
                        fs.Write(bs, 0, bs.Length);
                        fs.Close();
                    }

                }
            }
            /* 重新设置Buffer */
            bs = new byte[byteLength];
            // The cookie is set on every pass, even while m_Id is still null.
            app.Response.Cookies["id"].Value = m_Id;
            if(m_Id!=null)
                app.Context.Cache.Insert(m_Id, jinduinfo, null, DateTime.MaxValue , TimeSpan.FromSeconds(10));

        } while (jinduinfo.il < jinduinfo.maxl && workerRequest.IsClientConnected() && !workerRequest.IsEntireEntityBodyIsPreloaded());
        /* 当结束的时候 将当前运行情况改为结束*/
        jinduinfo.z = jindu.zhuangtai.Complete;
        if (m_Id != null)
            app.Context.Cache.Insert(m_Id, jinduinfo, null, DateTime.MaxValue, TimeSpan.FromSeconds(10));

        // Walks up the worker request's base types to the ISAPI worker. Only if that type is found
        // is its preloaded content and lengths set to End, marked as fully read; otherwise the
        // body is left as it is.
        BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        Type tp1 = workerRequest.GetType();
        while (tp1 != null && tp1.FullName != "System.Web.Hosting.ISAPIWorkerRequest")
        {
            tp1 = tp1.BaseType;
        }
        if (tp1 != null)
        {
            tp1.GetField("_contentAvailLength", flags).SetValue(workerRequest, End.Length);
            tp1.GetField("_contentTotalLength", flags).SetValue(workerRequest, End.Length);
            tp1.GetField("_preloadedContent", flags).SetValue(workerRequest, End);
            tp1.GetField("_preloadedContentRead", flags).SetValue(workerRequest, true);
        }
    }
    protected string GetMultipartBoundary(string buff)
    {
        // Returns "\r\n" plus everything before the first line break of buff.
        return "\r\n" + buff.Substring(0, buff.IndexOf("\r\n"));
    }
    /// <summary>
    /// Joins two arrays, treating null as empty: 3 bytes plus 5 bytes give 8. It returns null only
    /// when both are null or empty.
    /// </summary>
    protected byte[] lianjiebyte(byte[] bs1, byte[] bs2)
    {
        /* 返回字节数组和*/
        long len = 0;
        if (bs1 != null)
        {
            len = len + bs1.Length;
        }
        if (bs2 != null)
        {
            len = len + bs2.Length;
        }
        if (len == 0)
            return null;

        byte[] al = new byte[len];
        if (bs1 != null)
        {
            bs1.CopyTo(al, 0);
        }
        if (bs2 != null)
        {
            bs2.CopyTo(al, len - bs2.Length);
        }
        return al;
    }
    /// <summary>
    /// Copies count bytes from offset, clipped to the array end, and returns null when nothing
    /// remains; e.g. offset 8, count 5 on 10 bytes copies 2.
    /// </summary>
    protected byte[] subbyte(byte[] bs1, long offset, long count)
    {
        /* 返回截取的byte */
        if (offset + count > bs1.Length)
            count = bs1.Length - offset;
        if (count <= 0)
            return null;
        byte[] al = new byte[count];
        Buffer.BlockCopy(bs1, (int)offset, al, 0, (int)count);
        return al;
    }
    /// <summary>
    /// Returns a new array without the range [offset, offset+count), or the same array when the
    /// clipped count is not positive.
    /// </summary>
    protected byte[] _subbyte(byte[] bs1, long offset, long count)
    {
        /* 返回截取的byte */
        if (offset + count > bs1.Length)
            count = bs1.Length - offset;
        if (count <= 0)
            return bs1;
        byte[] al = new byte[bs1.Length - count];
        Buffer.BlockCopy(bs1, 0, al, 0, (int)offset);
        /*
         * 操作全部的为。5-2-3==0
         * 开始地址5，总体长度大小为10 当前为2
         * 则取出为 8~10 长度为2
         * al = new byte[8];
         * bs1.copy 从0开始
         * offset+count 为7 10-7=3
         */

        Buffer.BlockCopy(bs1, (int)offset + (int)count, al, (int)offset, (int)(bs1.Length - offset - count));
        return al;
    }
}
