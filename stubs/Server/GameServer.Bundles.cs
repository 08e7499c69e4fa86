// Stands in for the game's server: the asset bundle folder (GET /assetbundle/<file>), which the
// game's AssetBundleLoader downloads from (its ASSET_BUNDLE_URL setting, else this folder of the
// game server). A file of the names the game asks for (unit models "unit000", sounds "sound00",
// unit and accessory icon atlases "uniticon00" and "acceicon00", cut-ins "cutin_<icon>") is a blank
// placeholder bundle naming itself; any other name is not there (404).
using System.Text;
using System.Text.RegularExpressions;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		/// <summary>The folder the bundles are served from.</summary>
		public const string BundleFolder = "/assetbundle";

		static readonly Regex s_BundleName = new Regex(@"^(unit\d{3}|sound\d{2}|uniticon\d{2}|acceicon\d{2}|cutin_\w+)$");

		static Reply Bundle(string method, string name)
		{
			if (method != "GET") return Text(405, "GET only");
			if (!s_BundleName.IsMatch(name)) return Text(404, "no such asset bundle: " + name);
			return new Reply { Body = Encoding.UTF8.GetBytes("placeholder asset bundle " + name), ContentType = "application/octet-stream" };
		}
	}
}
