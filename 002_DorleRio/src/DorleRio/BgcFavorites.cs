/*
 * Reads a favorite's preset database and exposes, through FavoriteInfo, its description, category,
 * suite, channel-set file name, screen file name and its own path. BgcFavorite reads these once in
 * its constructor from the first row of the PresetInfo table and then closes the connection.
 * FavoriteInfo values can be set only within this assembly.
 */
using WELDEZO;
using static WELDEZO.ChannelSetConfiguration;

namespace DorleRio
{
    public class FavoriteInfo
    {
        public string Description { get; internal set; }
        public string Suite { get; internal set; }
        public string FavoriteFileName { get; internal set; }
        public string ScreenFileName { get; internal set; }
        public string ChannelSetFileName { get; internal set; }
        public string Category { get; internal set; }
    }

    class BgcFavorite
    {
        private string _fileName;

        public FavoriteInfo Info { get; private set; } = new FavoriteInfo();

        /// <summary>
        /// PresetInfo must have at least one row; the screen name is taken only from the
        /// ODScreen1FileName column.
        /// </summary>
        internal BgcFavorite(string favoriteFileWithPath)
        {
            _fileName = favoriteFileWithPath;

            WeldezoDbConnection connection = new WeldezoDbConnection(_fileName);
            WeldezoDbTable table = connection.connectWithTable("PresetInfo");

            Info.Description = table.Table.Rows[0]["Description"].ToString();
            Info.Category = table.Table.Rows[0]["Category"].ToString();
            Info.ChannelSetFileName = table.Table.Rows[0]["ODChannelSetFileName"].ToString();
            Info.ScreenFileName = table.Table.Rows[0]["ODScreen1FileName"].ToString();
            Info.Suite = table.Table.Rows[0]["SuiteName"].ToString();
            Info.FavoriteFileName = _fileName;

            connection.Close();
        }
    }
}
