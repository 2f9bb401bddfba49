// PortalServer: a working replacement (stand-in) of the video portal's web service, written from the
// client's requests (DataManager). The state: what seed.json holds and what the requests change.
using System.Text;

class Seed
{
	public Dictionary<string, string> Partners = new(), Categories = new();
	public string AndroidVersion = "1.0", IosVersion = "1.0";
	public List<Inst> Institutions = new();
	public List<User> Users = new();
	public List<Channel> Channels = new();
	public List<Media> Media = new();
}

class Inst { public string Id, Name; }

class User
{
	public int Uid;
	public string Username, Password, FirstName, LastName, Function = "", Email = "", Birthday = "", Class = "";
	public string[] Inst = [];
	public string Name => FirstName + " " + LastName;
	public bool Pupil => Function.Equals("elev", StringComparison.OrdinalIgnoreCase);
}

// Channel options are kept in their wire form ("0"/"1", enum description strings).
class Channel
{
	public int Gid, Owner;
	public string Name, Desc = "", GroupType = "private_owner_approval", VideoUploadType = "immediate",
		ForumUploadType = "immediate", Password = "", AllowPodcast = "0", HideSharing = "0", Isolate = "0", HideMembers = "1";
	public HashSet<int> Members = new();
}

class Media
{
	public int Vid, Owner, License, Views;
	public string Title, Desc = "", Keywords = "", Category = "", MediaType = "image", Ext = "unknown", File;
	public bool Public;
	public double Duration;
	public long AddTime;
	public int[] Channels = [];
}

class Link { public int Gid, Vid, By; public long Time; }
class Comment { public int Id, Vid, Uid; public string Text; public long Time; }
class Push { public int Nid, Uid, Gid; public string Type, Title, Short, Body, Url, IdSet; public long Created, Read; }
record Session(int Uid, string Token, string Secret);

static class Gen
{
	public static readonly byte[] Png = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

	// Small real files for the seeded media: a PNG, 0.2 s of silent 8 kHz WAV, a one-page PDF.
	public static byte[] File(string kind)
	{
		if (kind == "wav")
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write("RIFF"u8); w.Write(36 + 1600); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
			w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data"u8); w.Write(1600);
			w.Write(Enumerable.Repeat((byte)128, 1600).ToArray());
			return ms.ToArray();
		}
		if (kind == "pdf")
			return Encoding.ASCII.GetBytes("%PDF-1.1\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n" +
				"3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 200]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
		return Png;
	}
}
