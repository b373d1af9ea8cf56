// Stand-in for the game's server: the one player's state, in memory. It is seeded from the data folder
// (account, user, park, friends, trade, localization, server settings and the game's templates) and
// changed only by the calls and batch commands the client sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameState
    {
        private readonly string _dataDir;
        private readonly Random _random = new Random();
        private long _randomState;

        private GameState(string dataDir)
        {
            _dataDir = dataDir;
            Clock = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>The server's time in seconds since 1970 (UTC); tests may set it.</summary>
        public Func<long> Clock { get; set; }

        /// <summary>Version salt, supported versions, recache date.</summary>
        public JObject Settings { get; private set; }
        /// <summary>The player's login: login, password, device_id.</summary>
        public JObject Account { get; private set; }
        /// <summary>The player as getUser answers it.</summary>
        public JObject User { get; private set; }
        /// <summary>The player's park as getCompleteParkOfUser answers it.</summary>
        public JObject Park { get; private set; }
        /// <summary>Other users, relations (invites and friends) and their messages.</summary>
        public JObject Friends { get; private set; }
        /// <summary>Trade slots, offers to the player and the insert price.</summary>
        public JObject Trade { get; private set; }
        /// <summary>The localization table, key to text.</summary>
        public JObject Loca { get; private set; }
        /// <summary>The game's templates by "service.method".</summary>
        public Dictionary<string, JToken> Templates { get; private set; }

        /// <summary>The errors the client has reported (logError).</summary>
        public JArray ClientErrors { get; private set; } = new JArray();

        /// <summary>The session of the player's last login; null while nobody is logged in.</summary>
        public string Session { get; set; }

        public string UserId
        {
            get { return (string)User["_id"]; }
        }

        public static GameState Load(string dataDir)
        {
            var state = new GameState(dataDir);
            state.Reset();
            return state;
        }

        /// <summary>
        /// Puts the player back to the seed of the data folder (a new game).
        /// </summary>
        public void Reset()
        {
            Settings = (JObject)Read("server.json");
            Account = (JObject)Read("account.json");
            User = (JObject)Read("user.json");
            Park = (JObject)Read("park.json");
            Friends = (JObject)Read("friends.json");
            Trade = (JObject)Read("trade.json");
            Loca = (JObject)Read("loca.json");
            Templates = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(Path.Combine(_dataDir, "templates"), "*.json"))
            {
                Templates[Path.GetFileNameWithoutExtension(file)] = Read(Path.Combine("templates", Path.GetFileName(file)));
            }

            // a fresh park has been simulated up to now; a negative time is that many seconds before now
            if (Park["last_sim_update"] == null || (long)Park["last_sim_update"] <= 0)
            {
                Park["last_sim_update"] = Clock() + ((long?)Park["last_sim_update"] ?? 0);
            }
            // the events' dates count from now (seconds), and a calendar month 0 is this month (its last advance from now)
            foreach (var template in (Template("events", "getEventTemplates") ?? new JArray()).OfType<JObject>())
            {
                foreach (var date in new[] { "start_date", "end_date", "remove_date" })
                {
                    if (template[date] != null && template[date].Type == JTokenType.Integer)
                    {
                        template[date] = Clock() + (long)template[date];
                    }
                }
            }
            if (User["calendar"] is JObject calendar && (int?)calendar["Month"] == 0)
            {
                calendar["Month"] = DateTimeOffset.FromUnixTimeSeconds(Clock()).Month;
            }
            if (User["calendar"] is JObject calendarAdvanced && calendarAdvanced["advanced"] != null && calendarAdvanced["advanced"].Type == JTokenType.Integer)
            {
                calendarAdvanced["advanced"] = Clock() + (long)calendarAdvanced["advanced"];
            }
            SeedRandom();
            // an enclosure's need times count from now (seconds): its animals need food, care, play then
            foreach (var enclosure in ((JArray)Park["enclosures"] ?? new JArray()).OfType<JObject>())
            {
                foreach (var need in new[] { "food_time", "care_time", "play_time" })
                {
                    if (enclosure[need] != null && enclosure[need].Type == JTokenType.Integer)
                    {
                        enclosure[need] = Clock() + (long)enclosure[need];
                    }
                }
            }
            // so do a plant's water time and an employee team's contract, and a task's expiration time (negative: it
            // ran out before)
            FromNow((JArray)Park["decoration"], "water_time");
            FromNow((JArray)Park["employee_teams"], "contract_time");
            // and a young animal's time to grow up
            FromNow((JArray)Park["animals"], "adult_time");
            FromNow((JArray)User["Tasks"], "expiration_time");
            // and a special offer's expiration, and an unlocked bank package's
            FromNow((JArray)User["special_offers"], "offer_expiration_time");
            FromNow((JArray)User["unlocked_payment_packages"], "package_expiration_time");
        }

        private void FromNow(JArray objects, string time)
        {
            foreach (var item in (objects ?? new JArray()).OfType<JObject>().Where(o => o[time] != null && o[time].Type == JTokenType.Integer))
            {
                item[time] = Clock() + (long)item[time];
            }
        }

        /// <summary>
        /// The path of a file of the data folder; null for a path leading out of it.
        /// </summary>
        public string DataFile(string relative)
        {
            var root = Path.GetFullPath(_dataDir) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, relative));
            return full.StartsWith(root, StringComparison.Ordinal) ? full : null;
        }

        public JToken Template(string service, string method)
        {
            JToken template;
            return Templates.TryGetValue(service + "." + method, out template) ? template : null;
        }

        /// <summary>
        /// A game constant of util.getGameConstantsTable, 0 if the table does not have it.
        /// </summary>
        public float Constant(string name)
        {
            var table = Template("util", "getGameConstantsTable") as JObject;
            var value = table == null ? null : table[name];
            return value == null ? 0f : (float)value;
        }

        /// <summary>
        /// A new object id in the form of the server's ids (24 hex digits, time first).
        /// </summary>
        public string NewId()
        {
            var bytes = new byte[8];
            _random.NextBytes(bytes);
            return Clock().ToString("x8") + BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// Starts the player's stream of random numbers again from the user's "random_seed", as the client does
        /// when it reads the user (UpRand), so both draw the same numbers.
        /// </summary>
        public void SeedRandom()
        {
            _randomState = ((long?)User["random_seed"] ?? 0) & 0x7fffffff;
        }

        /// <summary>
        /// The next number of the player's stream, 0 to max - 1, as the client's UpRand.Get draws it.
        /// </summary>
        public int Draw(int max)
        {
            _randomState = (_randomState * 1103515245 + 12345) % 0x80000000;
            return max <= 0 ? 0 : (int)((_randomState * max) >> 31);
        }

        public int Balance(string currency)
        {
            var value = User["Balance"]["balance_" + currency];
            return value == null ? 0 : (int)value;
        }

        public void ChangeBalance(string currency, int change)
        {
            User["Balance"]["balance_" + currency] = Balance(currency) + change;
            // the premium spent counts for a cashback event (the client's statistic of the same name)
            if (currency == "premium" && change < 0 && User["Statistics"] is JObject statistics)
            {
                statistics["cashback_premium_count"] = ((int?)statistics["cashback_premium_count"] ?? 0) - change;
            }
        }

        private JToken Read(string name)
        {
            // the files begin with a comment saying what they are
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(Path.Combine(_dataDir, name)))))
            {
                while (reader.Read() && reader.TokenType == JsonToken.Comment)
                {
                }
                return JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            }
        }
    }
}
