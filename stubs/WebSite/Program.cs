// Stand-in for the web site the control talks to: a small HTTP server on 127.0.0.1 that stores
// and serves files for real, below a storage folder, one request at a time.
//   GET  UpLoad/{mac}/{file}  -> the stored file, or 404
//   POST UpLoad/{mac}/{file}  -> stores the file part of a multipart/form-data body there
//   POST uploadcbj.aspx?FileName=&FileLength=&yhbh=&mac=  -> decrypts the DES-encrypted body and
//        stores it as UpLoad/{mac}/{FileName}
// Usage: WebSite.exe port storage-folder
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

static class Program
{
    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string storage = Path.GetFullPath(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + port + "/, storing in " + storage);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
            try
            {
                Handle(context, storage);
            }
            catch (Exception e)
            {
                Console.WriteLine("  failed: " + e.Message);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    static void Handle(HttpListenerContext context, string storage)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        string[] segments = request.Url.AbsolutePath.Trim('/').Split('/');
        bool upload = segments.Length == 3 && segments[0] == "UpLoad";
        if (request.HttpMethod == "GET" && upload)
        {
            string file = Path.Combine(storage, "UpLoad", segments[1], segments[2]);
            if (!File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            byte[] content = File.ReadAllBytes(file);
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
        }
        else if (request.HttpMethod == "POST" && upload)
        {
            byte[] body = ReadBody(request);
            Store(storage, segments[1], segments[2], FilePart(body, request.ContentType));
        }
        else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/uploadcbj.aspx")
        {
            // The key and IV that the control encrypts with.
            var des = new DESCryptoServiceProvider();
            byte[] key = Encoding.ASCII.GetBytes("KEY-HERE");
            byte[] iv = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] body = ReadBody(request);
            byte[] file = des.CreateDecryptor(key, iv).TransformFinalBlock(body, 0, body.Length);
            Store(storage, request.QueryString["mac"], request.QueryString["FileName"], file);
            byte[] reply = Encoding.UTF8.GetBytes("OK " + file.Length);
            response.ContentLength64 = reply.Length;
            response.OutputStream.Write(reply, 0, reply.Length);
        }
        else
        {
            response.StatusCode = 404;
        }
    }

    static byte[] ReadBody(HttpListenerRequest request)
    {
        var body = new MemoryStream();
        request.InputStream.CopyTo(body);
        return body.ToArray();
    }

    static void Store(string storage, string mac, string name, byte[] content)
    {
        string folder = Path.Combine(storage, "UpLoad", mac);
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, name), content);
        Console.WriteLine("  stored " + content.Length + " bytes as UpLoad/" + mac + "/" + name);
    }

    // The content of the first part of a multipart/form-data body: between the blank line after the
    // part's headers and the CRLF before the next boundary.
    static byte[] FilePart(byte[] body, string contentType)
    {
        byte[] boundary = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"'));
        int start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
        int end = IndexOf(body, boundary, start);
        if (start < 4 || end < 0)
            throw new InvalidDataException("not a multipart/form-data body");
        byte[] part = new byte[end - start];
        Array.Copy(body, start, part, 0, part.Length);
        return part;
    }

    static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = from; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j])
                j++;
            if (j == pattern.Length)
                return i;
        }
        return -1;
    }
}
