// Stand-in for the game's servers: an HttpListener on this machine that serves the files of stubs/server
// (settings, invite texts, cross-promotion settings, a blank game picture) and answers the translation
// request with a plain stand-in translation (the target culture, then the text). The translator's fixed
// address reaches it through the proxy setting that the host points here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class StandInServer
{
	static HttpListener listener;
	static string folder;
	static Dictionary<string, Queue<string>> answers = new Dictionary<string, Queue<string>>();

	public static string Url { get; private set; }

	public static void Start(int port)
	{
		if(listener != null) return;
		folder = Path.Combine(AppContext.BaseDirectory, "server");
		Url = "http://127.0.0.1:" + port + "/";
		listener = new HttpListener();
		listener.Prefixes.Add("http://+:" + port + "/");
		listener.Start();
		Thread thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
	}

	/// <summary>
	/// The next requests for the file get these bodies, one each, before the file itself; a body of
	/// "500" answers with that error status instead.
	/// </summary>
	public static void AnswerNext(string file, params string[] bodies)
	{
		lock(answers)
		{
			answers[file] = new Queue<string>(bodies);
		}
	}

	public static void ClearAnswers()
	{
		lock(answers)
		{
			answers.Clear();
		}
	}

	static void Serve()
	{
		while(listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch(HttpListenerException)
			{
				return;
			}
			try
			{
				Answer(context);
			}
			catch(Exception e)
			{
				Console.WriteLine("Server: " + e.Message);
			}
			context.Response.Close();
		}
	}

	static void Answer(HttpListenerContext context)
	{
		string file = context.Request.Url.AbsolutePath.TrimStart('/');
		byte[] body = null;
		lock(answers)
		{
			Queue<string> queue;
			if(answers.TryGetValue(file, out queue) && queue.Count > 0)
			{
				string next = queue.Dequeue();
				if(next == "500") context.Response.StatusCode = 500;
				else body = Encoding.UTF8.GetBytes(next);
			}
		}
		if(body == null && context.Response.StatusCode != 500)
		{
			if(file == "translate_a/t")
			{
				string text = context.Request.QueryString["text"] ?? string.Empty;
				string translated = "[" + context.Request.QueryString["tl"] + "] " + text;
				body = Encoding.UTF8.GetBytes("{\"sentences\":[{\"trans\":" + System.Text.Json.JsonSerializer.Serialize(translated) + "}]}");
			}
			else if(!file.Contains("..") && File.Exists(Path.Combine(folder, file)))
			{
				body = File.ReadAllBytes(Path.Combine(folder, file));
			}
			else context.Response.StatusCode = 404;
		}
		if(body != null) context.Response.OutputStream.Write(body, 0, body.Length);
	}
}
