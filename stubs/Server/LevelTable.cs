// Stand-in for the game's server ("magiccat" api.php): the level table it answers get_game / game_start from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    /// <summary>
    /// Levels in the client's GameInfo_Json shape (gid, block_data, tile_data, drop_rate, collect_data, moves,
    /// star_point_1..3 ...) and their sub levels (SubGameInfo_Json). Starts with a few levels of its own;
    /// Load replaces them with the game's level data.
    /// </summary>
    public sealed class LevelTable
    {
        private const int BoardWidth = 7;
        private const int BoardHeight = 7;

        private readonly List<JObject> levels = new List<JObject>();
        private readonly List<JObject> subLevels = new List<JObject>();

        public LevelTable()
        {
            levels.Add(MakeLevel(1, 20, "1^1^0:10", 1000, 2500, 4000));
            levels.Add(MakeLevel(2, 22, "1^2^0:12_1^4^0:12", 1500, 3000, 5000));
            levels.Add(MakeLevel(3, 25, "1^5^0:15_1^6^0:15", 2000, 4000, 6000));
        }

        public int Count
        {
            get { return levels.Count; }
        }

        /// <summary>
        /// Replaces the table. Takes the level data as the client reads it: a JSON array holding one
        /// {"gameRankList": [...], "subGameList": [...]} (the GameLevelData text), that object alone,
        /// a {"game": [...], "game_sub": [...]} object (newLevelsInfo) or a plain array of levels.
        /// </summary>
        public void Load(string json)
        {
            JToken token = JToken.Parse(json);
            JArray game = null;
            JArray sub = null;
            if (token is JArray array)
            {
                if (array.Count > 0 && array[0] is JObject first && (first["gameRankList"] != null || first["game"] != null))
                {
                    token = first;
                }
                else
                {
                    game = array;
                }
            }
            if (token is JObject container)
            {
                game = (container["gameRankList"] ?? container["game"]) as JArray;
                sub = (container["subGameList"] ?? container["game_sub"]) as JArray;
            }
            if (game == null)
            {
                throw new FormatException("no levels in the level data");
            }

            levels.Clear();
            subLevels.Clear();
            foreach (JObject level in game)
            {
                levels.Add(level);
            }
            if (sub != null)
            {
                foreach (JObject level in sub)
                {
                    subLevels.Add(level);
                }
            }
            levels.Sort((a, b) => GameServer.Int(a, "gid").CompareTo(GameServer.Int(b, "gid")));
        }

        public JObject Get(int gid)
        {
            return levels.Find(level => GameServer.Int(level, "gid") == gid);
        }

        /// <summary>Levels (and their sub levels) after the first <paramref name="known"/> ones.</summary>
        public JObject NewLevelsAfter(int known)
        {
            JArray game = new JArray();
            JArray sub = new JArray();
            foreach (JObject level in levels)
            {
                if (GameServer.Int(level, "gid") > known)
                {
                    game.Add(level.DeepClone());
                }
            }
            foreach (JObject level in subLevels)
            {
                if (GameServer.Int(level, "gid") > known)
                {
                    sub.Add(level.DeepClone());
                }
            }
            return new JObject { ["game"] = game, ["game_sub"] = sub };
        }

        /// <summary>Treasure map levels (tBoxGameInfo_Json) made from the first levels of the table (again from the
        /// first when the table holds fewer).</summary>
        public JArray TreasureLevels(int count)
        {
            JArray list = new JArray();
            for (int i = 0; levels.Count > 0 && i < count; i++)
            {
                JObject level = levels[i % levels.Count];
                JObject tbox = new JObject();
                foreach (string key in new[] { "block_data", "tile_data", "drop_rate", "block_data_add", "collect_data", "fence_data", "tile_collect", "middle_data", "bringdown_count", "game_mode", "random_data", "moves", "is_drop" })
                {
                    if (level[key] != null)
                    {
                        tbox[key] = level[key].DeepClone();
                    }
                }
                tbox["gid"] = i + 1;
                tbox["star_point"] = GameServer.Int(level, "star_point_1");
                list.Add(tbox);
            }
            return list;
        }

        /// <summary>Stars of a cleared level for a score: 1 to 3 from the level's star points.</summary>
        public int StarsFor(int gid, int score)
        {
            JObject level = Get(gid);
            if (level == null)
            {
                return 1;
            }
            if (score >= GameServer.Int(level, "star_point_3"))
            {
                return 3;
            }
            if (score >= GameServer.Int(level, "star_point_2"))
            {
                return 2;
            }
            return 1;
        }

        // ---- the built-in levels: a 7x7 board of normal tiles, random normal blocks, drops from the top row ----

        private static JObject MakeLevel(int gid, int moves, string collect, int star1, int star2, int star3)
        {
            List<string> tiles = new List<string>();
            List<string> blocks = new List<string>();
            List<string> drops = new List<string>();
            for (int y = 0; y < BoardHeight; y++)
            {
                for (int x = 0; x < BoardWidth; x++)
                {
                    bool dropPoint = y == 0;
                    tiles.Add(Tile(101, x, y, dropPoint, (short)(dropPoint ? 201 : 200), y * BoardWidth + x));
                    blocks.Add(Block(1, 0, 0, x, y));
                }
                drops.Add("1^0^0:100");
            }
            return new JObject
            {
                ["gid"] = gid,
                ["block_data"] = string.Join("_", blocks),
                ["tile_data"] = string.Join("_", tiles),
                ["drop_rate"] = string.Join("&", drops.GetRange(0, BoardWidth)),
                ["block_data_add"] = "",
                ["collect_data"] = collect,
                ["fence_data"] = "",
                ["tile_collect"] = "",
                ["middle_data"] = "",
                ["bringdown_count"] = 0,
                ["game_mode"] = 0,
                ["random_data"] = "",
                ["star_point_1"] = star1,
                ["star_point_2"] = star2,
                ["star_point_3"] = star3,
                ["moves"] = moves,
                ["moves_crystal"] = moves - 5,
                ["is_drop"] = true,
            };
        }

        // TileDataObject: tileType, positionX, positionY (Int16), isDropStartPoint (bool), topLayerType, tileIndex (Int16)
        private static string Tile(short type, int x, int y, bool drop, short topLayer, int index)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(type);
                writer.Write((short)x);
                writer.Write((short)y);
                writer.Write(drop);
                writer.Write(topLayer);
                writer.Write((short)index);
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        // BlockDataObject: blockType, colorType, obstacleType, positionX, positionY, modeIndex, obstacleLayerType (Int16)
        private static string Block(short type, short color, short obstacle, int x, int y)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(type);
                writer.Write(color);
                writer.Write(obstacle);
                writer.Write((short)x);
                writer.Write((short)y);
                writer.Write((short)0);
                writer.Write((short)0);
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
