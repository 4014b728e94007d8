// Stands in for the game's high-score server: the PHP pages that scoreNew.cs and iaps.cs call,
// answering in their back-quote format, keeping users and scores in memory while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class HighScoreServer {
	class user { public string name, hash; }
	class entry { public string id, distance; public int score; public double dist; public long seq; }

	static readonly object gate = new object();
	static readonly Dictionary<string, user> users = new Dictionary<string, user>();
	static readonly Dictionary<string, List<entry>> boards = new Dictionary<string, List<entry>>();
	static int lastId = 0;
	static long seq = 0;
	static HttpListener listener;

	public static void Start( string prefix ){
		listener = new HttpListener();
		listener.Prefixes.Add( prefix );
		listener.Start();
		HttpListener l = listener;
		new Thread( () => serve( l ) ){ IsBackground = true }.Start();
	}

	public static void Stop(){
		if( listener != null ){
			listener.Close();
			listener = null;
		}
	}

	static void serve( HttpListener l ){
		while( true ){
			HttpListenerContext c;
			try{ c = l.GetContext(); }
			catch( Exception ){ return; }
			string page = c.Request.Url.AbsolutePath.TrimStart('/');
			Dictionary<string, string> q = new Dictionary<string, string>();
			foreach( string pair in c.Request.Url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries) ){
				int eq = pair.IndexOf('=');
				q[WebUtility.UrlDecode( eq < 0 ? pair : pair.Substring( 0, eq ) )] = eq < 0 ? "" : WebUtility.UrlDecode( pair.Substring( eq+1 ) );
			}
			string text;
			lock( gate ){ text = answer( page, q ); }
			if( text == null ){
				c.Response.StatusCode = 404;
				text = "Error";
			}
			byte[] body = Encoding.UTF8.GetBytes( text );
			c.Response.ContentType = "text/plain; charset=utf-8";
			c.Response.ContentLength64 = body.Length;
			try{ c.Response.OutputStream.Write( body, 0, body.Length ); c.Response.Close(); }
			catch( Exception ){}
		}
	}

	public static string Md5Sum( string s ){
		return Convert.ToHexString( MD5.HashData( Encoding.UTF8.GetBytes( s ) ) ).ToLowerInvariant();
	}

	static string arg( Dictionary<string, string> q, string key ){
		return q.TryGetValue( key, out string v ) ? v : "";
	}

	static bool valid( string id, string signed, string hash ){
		return users.TryGetValue( id, out user u ) && hash == Md5Sum( signed + u.hash );
	}

	static List<entry> ranked( string type ){
		return boards.TryGetValue( type, out List<entry> b )
			? b.OrderByDescending( e => e.score ).ThenByDescending( e => e.dist ).ThenBy( e => e.seq ).ToList()
			: new List<entry>();
	}

	static string answer( string page, Dictionary<string, string> q ){
		string id = arg( q, "id" ), hash = arg( q, "hash" ), type = arg( q, "type" );
		switch( page ){
		case "Alive.php":
			return "Alive!";
		case "NewUser.php":
			string newId = (++lastId).ToString();
			users[newId] = new user{ name = arg( q, "name" ).Replace( "`", "" ), hash = Guid.NewGuid().ToString("N") };
			return newId + "`" + users[newId].hash;
		case "ValidUser.php":
			return valid( id, id, hash ) ? "TRUE" : "FALSE";
		case "ChangeUser.php":
			string name = arg( q, "name" );
			if( !valid( id, name + id, hash ) ) return "FALSE";
			users[id].name = name.Replace( "`", "" );
			return "TRUE";
		case "AddScore.php":
			string score = arg( q, "score" ), distance = arg( q, "distance" );
			if( type == "" || !int.TryParse( score, out int s ) || !valid( id, id + score + distance, hash ) ) return "FALSE";
			double.TryParse( distance, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d );
			if( !boards.ContainsKey( type ) ) boards[type] = new List<entry>();
			entry old = boards[type].Find( e => e.id == id );
			if( old == null || s > old.score || ( s == old.score && d > old.dist ) ){
				boards[type].Remove( old );
				boards[type].Add( new entry{ id = id, score = s, distance = distance, dist = d, seq = ++seq } );
			}
			return "TRUE";
		case "TopScores.php":
			return string.Concat( ranked( type ).Take( 12 ).Select( e => users[e.id].name + "`" + e.score + "`" + e.distance + "`" ) );
		case "GetRank.php":
			int rank = ranked( type ).FindIndex( e => e.id == id ) + 1;
			return rank > 0 ? rank.ToString() : "FALSE";
		}
		return null;
	}

	public static void Main( string[] args ){
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable( "JM_SCORE_PORT" );
		if( string.IsNullOrEmpty( port ) ) port = "8765";
		Start( "http://127.0.0.1:" + port + "/" );
		Console.WriteLine( "High-score server stand-in on http://127.0.0.1:" + port + "/" );
		Thread.Sleep( Timeout.Infinite );
	}
}
