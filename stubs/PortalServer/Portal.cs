// PortalServer: a working replacement (stand-in) of the video portal's web service, written from the
// client's requests (DataManager). Every request the app sends, answered from the server's own state.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.StaticFiles;

class Refuse(string field, string message) : Exception(message) { public string Field = field; }

class Req
{
	public Dictionary<string, string> F = new();
	public IFormFile File;
	public string this[string k] => F.TryGetValue(k, out var v) ? v : null;
	public int Int(string k) => int.TryParse(this[k], out var i) ? i : 0;
}

class Portal
{
	const string Base = "http://www.videoportal.example/";
	static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	static readonly object Ok = new { errors = (object)null };
	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	readonly Seed S;
	readonly string Files, AndroidVersion;
	readonly Dictionary<string, Session> Sessions = new();
	readonly List<Link> Links = new();
	readonly List<Comment> Comms = new();
	readonly List<Push> Pushes = new();
	int lastVid, lastGid, lastCom, lastNid, lastFile;

	public Portal(string seedFile, string files, string androidVersion)
	{
		S = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), new JsonSerializerOptions
		{ IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		Files = files;
		AndroidVersion = androidVersion ?? S.AndroidVersion;
		Directory.CreateDirectory(Files);
		File.WriteAllBytes(Path.Combine(Files, "blank.png"), Gen.Png);
		long t = Now - 86400 * 3;
		foreach (var m in S.Media)
		{
			var kind = m.File ?? "png";
			m.File = $"{m.Vid}_seed.{kind}";
			File.WriteAllBytes(Path.Combine(Files, m.File), Gen.File(kind));
			m.AddTime = t += 3600;
			foreach (var g in m.Channels) Links.Add(new Link { Gid = g, Vid = m.Vid, By = m.Owner, Time = t + 600 });
		}
		lastVid = S.Media.Select(m => m.Vid).DefaultIfEmpty().Max();
		lastGid = S.Channels.Select(c => c.Gid).DefaultIfEmpty().Max();
		Console.WriteLine($"PortalServer: {S.Users.Count} users, {S.Channels.Count} channels, {S.Media.Count} media; files in {Files}; android version {AndroidVersion}");
	}

	public async Task Handle(HttpContext ctx)
	{
		var q = ctx.Request;
		var path = q.Path.Value.Trim('/');
		if (HttpMethods.IsGet(q.Method))
		{
			Console.WriteLine("GET " + path);
			if (path == "api/checkservice")
				await Send(ctx, 200, JsonSerializer.Serialize(new { unic_status = "online", app_ios_version = S.IosVersion, app_android_version = AndroidVersion }, Out));
			else if (path == "api_unilogin.php")
				await Send(ctx, 200, UniLogin(q.Query["username"].ToString()), "text/xml; charset=utf-8");
			else if (path.StartsWith("files/") && File.Exists(Path.Combine(Files, Path.GetFileName(path))))
			{
				new FileExtensionContentTypeProvider().TryGetContentType(path, out var type);
				ctx.Response.ContentType = type ?? "application/octet-stream";
				await ctx.Response.SendFileAsync(Path.Combine(Files, Path.GetFileName(path)));
			}
			else if (path.StartsWith("images/"))
			{
				ctx.Response.ContentType = "image/png";
				await ctx.Response.Body.WriteAsync(Gen.Png);
			}
			else ctx.Response.StatusCode = 404;
			return;
		}
		if (!HttpMethods.IsPost(q.Method)) { ctx.Response.StatusCode = 405; return; }

		var r = new Req();
		var form = await q.ReadFormAsync();
		r.F = form.ToDictionary(x => x.Key, x => x.Value.ToString());
		r.File = form.Files.FirstOrDefault();

		var op = path.StartsWith("api/") ? path[4..] : path;
		// Where the client reads "errors" from a 200 reply, a refusal is such a reply; elsewhere only a
		// failed request counts as a failure, so a refusal is a 403.
		bool soft = op is "login" or "user/upload" or "user/moviecut" or "group" or "user/media/remove" or "user/import" or "media"
			|| op == "comments" && r["method"] == "create";
		int status = 200;
		string json;
		lock (this)
		{
			try
			{
				var res = Api(op, r);
				if (res == null) status = 404;
				json = JsonSerializer.Serialize(res ?? new { errors = new { path = "Ukendt adresse" } }, Out);
			}
			catch (Refuse e)
			{
				status = soft ? 200 : 403;
				json = JsonSerializer.Serialize(new { errors = new Dictionary<string, string> { [e.Field] = e.Message } }, Out);
			}
		}
		Console.WriteLine($"POST {op} {r["method"] ?? r["action"]}{(r["order"] == null ? "" : $" {r["order"]} {r["sort"]}")} -> {status}{(status == 200 && !json.Contains("\"errors\":{") ? "" : " " + json)}");
		await Send(ctx, status, json);
	}

	static Task Send(HttpContext ctx, int status, string body, string type = "application/json; charset=utf-8")
	{
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = type;
		return ctx.Response.WriteAsync(body);
	}

	object Api(string op, Req r)
	{
		Func<Req, object> h = op switch
		{
			"login" => Login,
			"errorlog" => x => { Console.WriteLine("errorlog: " + x["val"]); return Ok; },
			"logout" => x => Ok,
			"list/category" or "search" or "user/media" => x => MediaList(x, op),
			"media" => MediaById,
			"user/media/remove" => RemoveMedia,
			"user/upload" => x => Upload(x, false),
			"user/moviecut" => x => Upload(x, true),
			"user/latestfromgroups" => Latest,
			"list/group" => ListGroup,
			"group" => Group,
			"comments" => Comments,
			"user/import" => Import,
			"notifyme" => Notify,
			"animoto" => Animoto,
			_ => null
		};
		if (h == null) return null;
		if (op == "notifyme")
		{
			var key = Key(r["partner"]);
			if (key == null || Md5(r["timestamp"] + r["partner"] + key) != r["key"]) throw new Refuse("key", "Ugyldig signatur");
		}
		else if (op != "login")
		{
			string[] unsigned = op == "errorlog" ? ["val", "text"] : op == "comments" ? ["text"] : [];
			var key = Key(r["partner"]);
			if (key == null || Md5(Join(r.F.Where(x => x.Key != "key" && !unsigned.Contains(x.Key))) + key) != r["key"])
				throw new Refuse("key", "Ugyldig signatur");
		}
		return h(r);
	}

	string Key(string partner) => partner != null && S.Partners.TryGetValue(partner, out var k) ? k : null;
	static string Join(IEnumerable<KeyValuePair<string, string>> f) => string.Concat(f.OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => x.Value));
	static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
	static string Token() => Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
	static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

	User Auth(Req r)
	{
		if (r["token"] is string t && Sessions.TryGetValue(t, out var s) && s.Secret == r["token_secret"]
			&& (r["uid"] == null || r["uid"] == s.Uid.ToString()))
			return S.Users.First(u => u.Uid == s.Uid);
		throw new Refuse("token", "Ugyldig eller udløbet session");
	}

	// ---- login (scheme B: key=md5 of the values of the base64 JSON postdata) ----

	object Login(Req r)
	{
		Dictionary<string, string> d;
		try { d = JsonSerializer.Deserialize<Dictionary<string, string>>(Convert.FromBase64String(r["postdata"] ?? "")); }
		catch { throw new Refuse("postdata", "Ugyldige data"); }
		var key = Key(d.GetValueOrDefault("partner"));
		if (key == null || Md5(Join(d) + key) != r["key"]) throw new Refuse("key", "Ugyldig signatur");
		var name = d.GetValueOrDefault("username");
		var u = S.Users.FirstOrDefault(x => x.Password != null && Eq(x.Username, name));
		if (string.IsNullOrEmpty(name) || u == null || u.Password != d.GetValueOrDefault("password"))
			throw new Refuse("login", "Forkert brugernavn eller adgangskode");
		var s = new Session(u.Uid, Token(), Token());
		Sessions[s.Token] = s;
		return new
		{
			errors = (object)null,
			user_data = new
			{
				UID = u.Uid, EMAIL = u.Email, USERNAME = u.Username, EMAILVERIFIED = "1", UNILOGIN = u.Username,
				UNINSTITUTION = u.Inst.FirstOrDefault() ?? "", UNILOGIN_LEVEL = u.Pupil ? 1 : 3, TOKEN = s.Token, TOKEN_SECRET = s.Secret
			},
			channel_list = S.Categories,
			unidata = new
			{
				Navn = u.Name, Fornavn = u.FirstName, Efternavn = u.LastName, SkolekomNavn = u.Username,
				Funktionsmarkering = u.Function, Foedselsdag = u.Birthday
			}
		};
	}

	// ---- media ----

	Channel Chan(int gid) => S.Channels.FirstOrDefault(c => c.Gid == gid) ?? throw new Refuse("gid", "Kanalen findes ikke");
	static bool InChannel(User u, Channel c) => c != null && (c.Owner == u.Uid || c.Members.Contains(u.Uid));
	static bool CanUpload(User u, Channel c) => c.Owner == u.Uid || c.Members.Contains(u.Uid) && c.VideoUploadType != "owner_only";
	bool CanSee(User u, Media m) => m.Public || m.Owner == u.Uid || Links.Any(l => l.Vid == m.Vid && InChannel(u, S.Channels.Find(c => c.Gid == l.Gid)));

	Media See(User u, int vid)
	{
		var m = S.Media.FirstOrDefault(x => x.Vid == vid);
		return m != null && CanSee(u, m) ? m : throw new Refuse("vid", "Mediet findes ikke");
	}

	object MO(Media m, long gadd)
	{
		var owner = S.Users.First(x => x.Uid == m.Owner);
		string url = Base + "files/" + m.File, thumb = m.MediaType == "image" ? url : Base + "files/blank.png";
		return new
		{
			VID = m.Vid, UID = m.Owner, user_name = owner.Name, user_url = Base + "user/" + owner.Username,
			title = m.Title, description = m.Desc, keyword = m.Keywords, channel = m.Category, type = m.Public ? "public" : "private",
			converted = 1, spctype = m.MediaType is "document" or "html" ? m.MediaType : "normal", mediatype = m.MediaType,
			file_extension = m.Ext, creative_common = m.License, duration = m.Duration.ToString(System.Globalization.CultureInfo.InvariantCulture),
			flvdoname = m.File, download_url = url, pdf_download = m.Ext == "pdf" ? url : "", thumbnail_url = thumb,
			image_url = thumb, video_url = m.MediaType is "video" or "audio" ? url : "", views = m.Views, addtime = m.AddTime, gaddtime = gadd
		};
	}

	static IEnumerable<(Media m, long t)> Filter(IEnumerable<(Media m, long t)> q, Req r)
	{
		if (string.IsNullOrEmpty(r["filter"])) return q;
		var types = r["filter"].Split(',').Select(s => s.Trim()).SelectMany(s => s == "file" ? ["document", "html"] : new[] { s }).ToHashSet();
		return q.Where(x => types.Contains(x.m.MediaType));
	}

	object Paged(IEnumerable<(Media m, long t)> q, Req r)
	{
		var order = r["order"];
		var list = (order == "name" ? q.OrderBy(x => x.m.Title, StringComparer.OrdinalIgnoreCase)
			: q.OrderBy(x => order == "groupadd" ? x.t : x.m.AddTime)).ThenBy(x => x.m.Vid).ToList();
		if (r["sort"] == "desc" || r["sort"] == null && order != "name") list.Reverse();
		int size = Math.Max(1, r.Int("result") > 0 ? r.Int("result") : 20), page = Math.Max(1, r.Int("page"));
		return new { total_pages = (list.Count + size - 1) / size, page, data = list.Skip((page - 1) * size).Take(size).Select(x => MO(x.m, x.t)).ToList() };
	}

	object MediaList(Req r, string op)
	{
		var u = Auth(r);
		var q = op == "user/media" || r["searchon"] == "mymedia" ? S.Media.Where(m => m.Owner == u.Uid) : S.Media.Where(m => CanSee(u, m));
		if (op == "search")
		{
			var words = (r["search"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
			q = q.Where(m => words.All(w => $"{m.Title} {m.Desc} {m.Keywords}".Contains(w, StringComparison.OrdinalIgnoreCase)));
		}
		return new Dictionary<string, object>
		{
			[op == "search" ? "searchresult" : "usermedia"] = Paged(Filter(q.Select(m => (m, m.AddTime)), r), r),
			["errors"] = null
		};
	}

	object MediaById(Req r)
	{
		var m = See(Auth(r), r.Int("vid"));
		m.Views++;
		return new { errors = (object)null, usermedia = new { data = MO(m, m.AddTime) } };
	}

	object RemoveMedia(Req r)
	{
		var u = Auth(r);
		var m = S.Media.FirstOrDefault(x => x.Vid == r.Int("videoid") && x.Owner == u.Uid) ?? throw new Refuse("videoid", "Mediet findes ikke");
		S.Media.Remove(m);
		Links.RemoveAll(l => l.Vid == m.Vid);
		Comms.RemoveAll(c => c.Vid == m.Vid);
		File.Delete(Path.Combine(Files, m.File));
		return Ok;
	}

	string Save(IFormFile f, string prefix)
	{
		var n = f.FileName ?? "";
		n = prefix + "_" + Regex.Replace(n[(n.LastIndexOfAny(['/', '\\']) + 1)..], "[^A-Za-z0-9._-]", "_");
		using var s = File.Create(Path.Combine(Files, n));
		f.CopyTo(s);
		return n;
	}

	// user/upload (new file, or an edit with updatevid and no file) and user/moviecut, both multipart.
	object Upload(Req r, bool movieCut)
	{
		var u = Auth(r);
		Media m;
		if (r["updatevid"] != null)
		{
			m = S.Media.FirstOrDefault(x => x.Vid == r.Int("updatevid") && x.Owner == u.Uid) ?? throw new Refuse("updatevid", "Mediet findes ikke");
			if (!string.IsNullOrEmpty(r["video_title"])) m.Title = r["video_title"];
		}
		else
		{
			if (r.File == null) throw new Refuse("videoupload", "Der blev ikke modtaget nogen fil");
			// MovieCut material is sent as "video" whatever it is, so its pictures are told by their name.
			bool picture = movieCut && Regex.IsMatch(r.File.FileName ?? "", @"\.(jpe?g|png|gif)$", RegexOptions.IgnoreCase);
			m = new Media { Vid = ++lastVid, Owner = u.Uid, AddTime = Now, MediaType = picture ? "image" : r["mediatype"] ?? (movieCut ? "video" : "image") };
			m.File = Save(r.File, m.Vid.ToString());
			m.Title = string.IsNullOrEmpty(r["video_title"]) ? Path.GetFileNameWithoutExtension(m.File[(m.File.IndexOf('_') + 1)..]) : r["video_title"];
			S.Media.Add(m);
			AddPush(u.Uid, 0, "convert", "Din fil er klar", m.Title, $"\"{m.Title}\" er uploadet og klar.", Base + "files/" + m.File, m.Vid.ToString());
		}
		m.Desc = r["video_desc"] ?? m.Desc;
		m.Keywords = r["video_keyword"] ?? m.Keywords;
		m.Ext = r["file_extension"] ?? m.Ext;
		if (r["video_channel"] != null) m.Category = S.Categories.GetValueOrDefault(r["video_channel"]) ?? "";
		if (r["video_privacy"] != null) m.Public = r["video_privacy"] == "public";
		if (r["ccommon"] != null) m.License = r.Int("ccommon");
		// The client never learns a media item's channels, so the chosen ones are added, none removed.
		foreach (var g in (r["video_group"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			if (S.Channels.FirstOrDefault(c => c.Gid.ToString() == g.Trim()) is Channel c && CanUpload(u, c)) AddLink(c, m, u);
		if (movieCut) return new { errors = (object)null, data = new { vid = m.Vid, link = Base + "files/" + m.File } };
		var url = Base + "files/" + m.File;
		return new
		{
			errors = (object)null,
			videouploaded = new
			{
				vid = m.Vid, title = m.Title, addtime = m.AddTime.ToString(), active = "1", mp4_url = url,
				thumb_url = m.MediaType == "image" ? url : Base + "files/blank.png", image_url = m.MediaType == "image" ? url : "",
				video_url = m.MediaType is "video" or "audio" ? url : ""
			}
		};
	}

	object Animoto(Req r)
	{
		if (!S.Users.Any(x => x.Uid == r.Int("user_id"))) throw new Refuse("user_id", "Ukendt bruger");
		if (r.File == null) throw new Refuse("mediaupload", "Der blev ikke modtaget nogen fil");
		return new { errors = (object)null, result = new { UploadUrl = Base + "files/" + Save(r.File, "a" + ++lastFile) } };
	}

	// ---- channels ----

	bool AddLink(Channel c, Media m, User by)
	{
		if (Links.Any(l => l.Gid == c.Gid && l.Vid == m.Vid)) return false;
		Links.Add(new Link { Gid = c.Gid, Vid = m.Vid, By = by.Uid, Time = Now });
		foreach (var uid in c.Members.Append(c.Owner).Where(x => x != by.Uid))
			AddPush(uid, c.Gid, "n_media_group", "Nyt i " + c.Name, m.Title, $"{by.Name} har delt \"{m.Title}\" i {c.Name}.", Base + "files/" + m.File, $"{c.Gid},{m.Vid}");
		return true;
	}

	object ChO(Channel c) => new
	{
		OID = c.Owner.ToString(), owner_name = S.Users.First(x => x.Uid == c.Owner).Name, url = Base + "group/" + c.Gid, name = c.Name,
		desc = c.Desc, image = Base + "files/blank.png", image_type = "defsel", group_type = c.GroupType, video_upload_type = c.VideoUploadType,
		forum_upload_type = c.ForumUploadType, allowpodcast = c.AllowPodcast, hidesharing = c.HideSharing, p_password = c.Password,
		isolatemem = c.Isolate, hidememlist = c.HideMembers
	};

	// In the order asked for: by name, or by add time (the gid grows with each new channel).
	object Groups(User u, bool upload, Req r = null)
	{
		var l = S.Channels.Where(c => upload ? CanUpload(u, c) : InChannel(u, c));
		l = r?["order"] == "name" ? l.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase) : l.OrderBy(c => c.Gid);
		if (r?["sort"] == "desc") l = l.Reverse();
		return new { errors = (object)null, group_list = new { groups = l.ToDictionary(c => c.Gid.ToString(), ChO) } };
	}

	object ListGroup(Req r)
	{
		var u = Auth(r);
		if (r["action"] == null && r["gid"] == null) return Groups(u, r["allowuplist"] == "true", r);
		var c = Chan(r.Int("gid"));
		var ids = (r["vidlist"] ?? r["memlist"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s, out var i) ? i : 0);
		switch (r["action"])
		{
			case null:
				if (!InChannel(u, c) && c.GroupType != "public") throw new Refuse("gid", "Du er ikke medlem af kanalen");
				var q = Links.Where(l => l.Gid == c.Gid).Select(l => (m: S.Media.First(m => m.Vid == l.Vid), l.Time))
					.Where(x => c.Isolate != "1" || c.Owner == u.Uid || x.m.Owner == u.Uid || x.m.Owner == c.Owner)
					.Where(x => r.Int("user_id") <= 0 || x.m.Owner == r.Int("user_id"));
				var members = c.Owner == u.Uid || c.HideMembers == "1" ? c.Members : [];
				return new
				{
					errors = (object)null,
					members = S.Users.Where(x => members.Contains(x.Uid)).Select(x => new { uid = x.Uid, firstname = x.FirstName, lastname = x.LastName }).ToList(),
					usermedia = Paged(Filter(q, r), r)
				};
			case "addmedia":
				if (!CanUpload(u, c)) throw new Refuse("gid", "Du kan ikke dele i denne kanal");
				var res = new Dictionary<string, string>();
				foreach (var id in ids)
					res[id.ToString()] = S.Media.FirstOrDefault(x => x.Vid == id) is Media m && CanSee(u, m) ? AddLink(c, m, u) ? "added" : "exists" : "notfound";
				return new { errors = (object)null, actionsresult = res };
			case "remove":
				foreach (var id in ids)
					Links.RemoveAll(l => l.Gid == c.Gid && l.Vid == id && (c.Owner == u.Uid || S.Media.Any(m => m.Vid == id && m.Owner == u.Uid)));
				return Groups(u, false);
			case "removemember":
				if (c.Owner != u.Uid && ids.Any(i => i != u.Uid)) throw new Refuse("gid", "Kun kanalens ejer kan fjerne medlemmer");
				c.Members.ExceptWith(ids);
				return Groups(u, false);
		}
		throw new Refuse("action", "Ukendt handling");
	}

	object Group(Req r)
	{
		var u = Auth(r);
		var method = r["method"];
		var c = method == null ? new Channel { Gid = lastGid + 1, Owner = u.Uid } : Chan(r.Int("gid"));
		if (c.Owner != u.Uid) throw new Refuse("gid", "Kun kanalens ejer kan ændre kanalen");
		if (method == "delete")
		{
			S.Channels.Remove(c);
			Links.RemoveAll(l => l.Gid == c.Gid);
			return Ok;
		}
		if (method != null && method != "edit") throw new Refuse("method", "Ukendt handling");
		string V(string k, string old) => r[k] ?? old;
		if (string.IsNullOrWhiteSpace(V("group_name", c.Name))) throw new Refuse("group_name", "Kanalen skal have et navn");
		c.Name = V("group_name", c.Name); c.Desc = V("description", c.Desc); c.GroupType = V("group_type", c.GroupType);
		c.VideoUploadType = V("video_upload_type", c.VideoUploadType); c.ForumUploadType = V("forum_upload_type", c.ForumUploadType);
		c.AllowPodcast = V("allowpodcast", c.AllowPodcast); c.Password = V("p_password", c.Password); c.Isolate = V("isolatemem", c.Isolate);
		c.HideSharing = V("hidesharing", c.HideSharing); c.HideMembers = V("hidememlist", c.HideMembers);
		if (method != null) return Ok;
		S.Channels.Add(c);
		lastGid = c.Gid;
		return new { errors = (object)null, groupdata = new { GID = c.Gid, name = c.Name, group_url = Base + "group/" + c.Gid } };
	}

	object Latest(Req r)
	{
		var u = Auth(r);
		var l = Links.Where(x => InChannel(u, S.Channels.Find(c => c.Gid == x.Gid))).OrderByDescending(x => x.Time).ThenByDescending(x => x.Vid).ToList();
		int size = r.Int("result") > 0 ? r.Int("result") : 50, page = Math.Max(1, r.Int("page"));
		return new
		{
			errors = (object)null,
			usermedia = new
			{
				total_pages = (l.Count + size - 1) / size, page,
				data = l.Skip((page - 1) * size).Take(size).Select(x => new { user_id = x.By, VID = x.Vid, group = new { id = x.Gid }, gaddtime = x.Time }).ToList()
			}
		};
	}

	// ---- comments (the text arrives base64, added after signing) ----

	object Comments(Req r)
	{
		var u = Auth(r);
		object CO(Comment c, int gid) => new
		{ COMID = c.Id, VID = c.Vid, UID = c.Uid, username = S.Users.First(x => x.Uid == c.Uid).Name, commen = c.Text, addtime = c.Time, GID = gid };
		string Text()
		{
			try { var t = Encoding.UTF8.GetString(Convert.FromBase64String(r["text"] ?? "")); return t.Trim() != "" ? t : throw new Refuse("text", "Kommentaren er tom"); }
			catch (FormatException) { throw new Refuse("text", "Ugyldig tekst"); }
		}
		Comment Own(bool mediaOwnerToo)
		{
			var c = Comms.FirstOrDefault(x => x.Id == r.Int("comid") && x.Vid == r.Int("vid")) ?? throw new Refuse("comid", "Kommentaren findes ikke");
			return c.Uid == u.Uid || mediaOwnerToo && S.Media.Any(m => m.Vid == c.Vid && m.Owner == u.Uid) ? c : throw new Refuse("comid", "Det er ikke din kommentar");
		}
		switch (r["method"])
		{
			case "listnewer":
				long since = long.TryParse(r["since"], out var s) ? s : 0;
				var mine = S.Channels.Where(c => InChannel(u, c)).Select(c => c.Gid).ToHashSet();
				return new
				{
					errors = (object)null,
					results = Comms.Where(c => c.Time >= since && c.Uid != u.Uid).Select(c => (c, g: Links.FirstOrDefault(l => l.Vid == c.Vid && mine.Contains(l.Gid))?.Gid ?? 0))
						.Where(x => x.g > 0 || S.Media.Any(m => m.Vid == x.c.Vid && m.Owner == u.Uid)).Select(x => CO(x.c, x.g)).ToList()
				};
			case "list":
				var vid = See(u, r.Int("vid")).Vid;
				return new { errors = (object)null, results = Comms.Where(c => c.Vid == vid).OrderBy(c => c.Time).Select(c => CO(c, 0)).ToList() };
			case "create":
				var m = See(u, r.Int("vid"));
				var n = new Comment { Id = ++lastCom, Vid = m.Vid, Uid = u.Uid, Text = Text(), Time = Now };
				Comms.Add(n);
				if (m.Owner != u.Uid)
					AddPush(m.Owner, 0, "n_comment", "Ny kommentar", m.Title, $"{u.Name}: {n.Text}", Base + "files/" + m.File, $"{m.Vid},{n.Id}");
				return new { errors = (object)null, comid = n.Id };
			case "update":
				Own(false).Text = Text();
				return Ok;
			case "delete":
				Comms.Remove(Own(true));
				return Ok;
		}
		throw new Refuse("method", "Ukendt handling");
	}

	// ---- import of staff and pupils (user/import) and the user-name lookup (api_unilogin.php) ----

	IEnumerable<User> Pupils(User u, string cls, string inst) =>
		S.Users.Where(x => x.Pupil && x.Class == cls && x.Inst.Any(i => u.Inst.Contains(i) && (string.IsNullOrEmpty(inst) || i == inst)));

	static object P(User x) => new { Navn = x.Name, Brugerid = x.Username, allowsendmail = x.Email == "" ? 0 : 1 };

	object Import(Req r)
	{
		var u = Auth(r);
		var c = Chan(r.Int("gid"));
		var method = r["method"];
		if (method is "adduser" or "addclass")
		{
			if (c.Owner != u.Uid) throw new Refuse("gid", "Kun kanalens ejer kan tilføje medlemmer");
			var who = method == "adduser" ? S.Users.Where(x => Eq(x.Username, r["useruni"])).ToList() : Pupils(u, r["class"], r["inst"]).ToList();
			if (who.Count == 0) throw new Refuse(method == "adduser" ? "useruni" : "class", "Ingen brugere fundet");
			var added = who.Select(x => new { brugerid = x.Username, added = x.Uid != c.Owner && c.Members.Add(x.Uid) }).ToList();
			foreach (var a in added.Where(a => a.added))
				AddPush(who.First(x => x.Username == a.brugerid).Uid, c.Gid, "n_group", "Ny kanal", c.Name, $"{u.Name} har tilføjet dig til {c.Name}.", Base + "group/" + c.Gid, c.Gid.ToString());
			return new { errors = (object)null, output = new { added } };
		}
		if (!InChannel(u, c)) throw new Refuse("gid", "Du er ikke medlem af kanalen");
		if (method == "listpersonal")
			return new { errors = (object)null, output = new { personel = S.Users.Where(x => !x.Pupil && x != u && x.Inst.Any(u.Inst.Contains)).Select(P).ToList() } };
		if (method != null) throw new Refuse("method", "Ukendt handling");
		if (r.F.ContainsKey("class"))
			return new { errors = (object)null, output = new { pupils = Pupils(u, r["class"], r["inst"]).OrderBy(x => x.Name).Select(P).ToList() } };
		var inst = string.IsNullOrEmpty(r["inst"]) ? u.Inst.Length == 1 ? u.Inst[0] : null : r["inst"];
		if (inst == null)
			return new { errors = (object)null, output = new { institutions = S.Institutions.Where(i => u.Inst.Contains(i.Id)).Select(i => new { id = i.Id, name = i.Name }).ToList() } };
		var classes = S.Users.Where(x => x.Pupil && x.Inst.Contains(inst) && u.Inst.Contains(inst)).Select(x => x.Class).Distinct().Order();
		return new { errors = (object)null, output = new { classes = classes.Select(n => new { name = n }).ToList(), institutions = inst } };
	}

	string UniLogin(string username)
	{
		User u;
		lock (this) u = S.Users.FirstOrDefault(x => username != "" && Eq(x.Username, username));
		string E(string s) => System.Security.SecurityElement.Escape(s);
		return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<user>" + (u == null ? "" :
			$"<UNILOGIN>{E(u.Username)}</UNILOGIN><Navn>{E(u.Name)}</Navn><Brugerid>{E(u.Username)}</Brugerid>") + "</user>";
	}

	// ---- push notifications (notifyme, scheme C) ----

	void AddPush(int uid, int gid, string type, string title, string shortText, string body, string url, string idSet) =>
		Pushes.Add(new Push { Nid = ++lastNid, Uid = uid, Gid = gid, Type = type, Title = title, Short = shortText, Body = body, Url = url, IdSet = idSet, Created = Now });

	object Notify(Req r)
	{
		var u = Auth(r);
		var mine = Pushes.Where(p => p.Uid == u.Uid).OrderByDescending(p => p.Nid).ToList();
		object Page(List<Push> l, int page, int size) => new
		{
			errors = (object)null,
			notifications = new
			{
				total_pages = (l.Count + size - 1) / size, page, unread = l.Count(p => p.Read == 0), total = l.Count,
				data = l.Skip((page - 1) * size).Take(size).Select(p => new
				{ nid = p.Nid, title = p.Title, @short = p.Short, body = p.Body, type = p.Type, created = p.Created, read = p.Read, url = p.Url, IDset = p.IdSet }).ToList()
			}
		};
		Push One() => mine.FirstOrDefault(p => p.Nid == r.Int("nid")) ?? throw new Refuse("nid", "Notifikationen findes ikke");
		switch (r["method"])
		{
			case "list":
			case "listgroup":
				if (r["method"] == "listgroup") mine = mine.Where(p => p.Gid == r.Int("gid")).ToList();
				return Page(mine, Math.Max(1, r.Int("page")), r.Int("result") > 0 ? r.Int("result") : 10);
			case "single":
				var p = One();
				if (p.Read == 0) p.Read = Now;
				return Page([p], 1, 1);
			case "readall":
				mine.Where(x => x.Read == 0).ToList().ForEach(x => x.Read = Now);
				return Ok;
			case "delete":
				Pushes.Remove(One());
				return Ok;
			case "deleteall":
				Pushes.RemoveAll(x => x.Uid == u.Uid);
				return Ok;
		}
		throw new Refuse("method", "Ukendt handling");
	}
}
