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
    /// star_point_1..3 ...) and their sub levels (SubGameInfo_Json). Starts with the levels the game ships and the
    /// new levels of NewLevels.json; Load puts other level data in place of the levels of the same gid.
    /// </summary>
    public sealed class LevelTable
    {
        private readonly List<JObject> levels = new List<JObject>();
        private readonly List<JObject> subLevels = new List<JObject>();

        /// <summary>The levels the game ships (Resources/InitData/GameLevelData): the same boards, goals, moves and stars;
        /// then the new levels.</summary>
        public LevelTable()
        {
            // 1: plain colours, collect red
            levels.Add(MakeLevel(1, 20, "1^1^0:10", "ROYG",
                "ROYGROY", "YGROYGR", "ROYGRRY", "YGROYGR", "ROYGROY", "YGROYGR", "ROYGROY"));
            // 2: obstacles and specials on the board, collect the wood blocks and the teddy
            levels.Add(MakeLevel(2, 20, "0^-1^1:3_0^-1^3:1", "ROYG",
                "ROYGROY", "YGRhYGR", "ROWWWOY", "YGSbtGR", "RcYGRgY", "YGRuJGR", "RTYNROY"));
            // 3: the tutorial level, collect green
            levels.Add(MakeLevel(3, 15, "1^4^0:6", "ROYG",
                "ROYGROY", "YGROYGR", "ROYGROY", "YGRGYOR", "ROYROYG", "YGROYGR", "ROYGROY"));
            // 4: no move at the start (a shuffle first), few moves for a big goal
            levels.Add(MakeLevel(4, 3, "1^5^0:40", "ROYGB",
                "ROYGBRO", "OYGBROY", "YGBROYG", "GBROYGB", "BROYGBR", "ROYGBRO", "OYGBROY"));
            // 5-8: a tile, a splash, a bring-down and a bunny level that the game does not ship (NewLevels.json, in
            // the newLevelsInfo shape), which game_init_v2 sends as new levels
            using (StreamReader reader = new StreamReader(typeof(LevelTable).Assembly.GetManifestResourceStream("NewLevels.json")))
            {
                Load(reader.ReadToEnd());
            }
        }

        public int Count
        {
            get { return levels.Count; }
        }

        /// <summary>
        /// Puts levels in the table, in place of those of the same gid. Takes the level data as the client reads it: a
        /// JSON array holding one {"gameRankList": [...], "subGameList": [...]} (the GameLevelData text), that object
        /// alone, a {"game": [...], "game_sub": [...]} object (newLevelsInfo) or a plain array of levels.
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

            HashSet<int> gids = new HashSet<int>();
            foreach (JObject level in game)
            {
                gids.Add(GameServer.Int(level, "gid"));
            }
            levels.RemoveAll(level => gids.Contains(GameServer.Int(level, "gid")));
            subLevels.RemoveAll(level => gids.Contains(GameServer.Int(level, "gid")));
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

        // ---- the shipped levels ----
        // A board row per y (from 1), a cell per x (from 1): R O Y G B P K normal colours 1..7; W wood, J jack in the
        // box, T teddy under slime, S shield, N button; h v t b rockets, TNT, boomerang (red); u UFO; c red with clay;
        // g grass.
        // Blocks drop in at the top row; every column drops the level's colours alike.

        private const string Colours = "ROYGBPK";

        private static JObject MakeLevel(int gid, int moves, string collect, string colours, params string[] rows)
        {
            List<string> tiles = new List<string>();
            List<string> blocks = new List<string>();
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    int bx = x + 1;
                    int by = y + 1;
                    bool top = y == 0;
                    tiles.Add(Tile(101, bx, by, top, top ? 201 : 200, 0));
                    char c = rows[y][x];
                    int colour = Colours.IndexOf(c) + 1;
                    if (colour > 0)
                    {
                        blocks.Add(Block(1, colour, 0, bx, by, 0));
                        continue;
                    }
                    switch (c)
                    {
                        case 'W': blocks.Add(Block(0, -1, 1, bx, by, 0)); break;
                        case 'J': blocks.Add(Block(0, -1, 2, bx, by, 0)); break;
                        case 'T': blocks.Add(Block(0, -1, 3, bx, by, 3)); break;
                        case 'S': blocks.Add(Block(0, -1, 4, bx, by, 0)); break;
                        case 'N': blocks.Add(Block(0, -1, 9, bx, by, 0)); break;
                        case 'b': blocks.Add(Block(2, 1, 0, bx, by, 0)); break;
                        case 'h': blocks.Add(Block(3, 1, 0, bx, by, 0)); break;
                        case 'v': blocks.Add(Block(4, 1, 0, bx, by, 0)); break;
                        case 't': blocks.Add(Block(5, 1, 0, bx, by, 0)); break;
                        case 'u': blocks.Add(Block(7, -1, 0, bx, by, 0)); break;
                        case 'c': blocks.Add(Block(1, 1, 0, bx, by, 1)); break;
                        case 'g': blocks.Add(Block(0, -1, 0, bx, by, 8)); break;
                        default: throw new ArgumentException("unknown cell " + c);
                    }
                }
            }
            List<string> group = new List<string>();
            foreach (char c in colours)
            {
                group.Add("1^" + (Colours.IndexOf(c) + 1) + "^0:25");
            }
            List<string> drops = new List<string>();
            for (int x = 0; x < 9; x++)
            {
                drops.Add(string.Join("_", group));
            }
            return new JObject
            {
                ["gid"] = gid,
                ["block_data"] = string.Join("_", blocks),
                ["tile_data"] = string.Join("_", tiles),
                ["drop_rate"] = string.Join("&", drops),
                ["block_data_add"] = "",
                ["collect_data"] = collect,
                ["fence_data"] = "",
                ["tile_collect"] = "",
                ["middle_data"] = "",
                ["bringdown_count"] = 0,
                ["game_mode"] = 0,
                ["random_data"] = "",
                ["star_point_1"] = 300,
                ["star_point_2"] = 1500,
                ["star_point_3"] = 3000,
                ["moves"] = moves,
                ["moves_crystal"] = moves,
                ["is_drop"] = false,
            };
        }

        // TileDataObject: tileType, positionX, positionY (Int16), isDropStartPoint (bool), topLayerType, tileIndex (Int16)
        private static string Tile(int type, int x, int y, bool drop, int topLayer, int index)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write((short)type);
                writer.Write((short)x);
                writer.Write((short)y);
                writer.Write(drop);
                writer.Write((short)topLayer);
                writer.Write((short)index);
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        // BlockDataObject: blockType, colorType, obstacleType, positionX, positionY, modeIndex, obstacleLayerType (Int16)
        private static string Block(int type, int colour, int obstacle, int x, int y, int layer)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write((short)type);
                writer.Write((short)colour);
                writer.Write((short)obstacle);
                writer.Write((short)x);
                writer.Write((short)y);
                writer.Write((short)0);
                writer.Write((short)layer);
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
