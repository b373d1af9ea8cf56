// Stand-in for the game's server: the JSON-RPC methods the client calls, answered from the game state.
// A request is {"source": service, "method": name, "params": [...], "id": n, "resend": bool}; the answer
// is {"id": n, "result": ...} or {"id": n, "error": {"code": c, "message": text}}. A resent request gets
// the answer already given to it, so a batch is never applied twice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class RpcError : Exception
    {
        public RpcError(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    public class Rpc
    {
        public const int NotLoggedIn = -2;
        public const int LoggedInElsewhere = -1;
        public const int MethodNotFound = -32601;
        public const int InvalidParams = -32602;
        public const int InternalError = -32603;

        // callable without a session
        private static readonly HashSet<string> Open = new HashSet<string>
        {
            "validateVersion", "loginAction", "validateLogin", "getLastRecacheDate", "getLocalizationPart", "getLocalization", "logError"
        };

        private readonly GameState _state;
        private readonly Commands _commands;
        private readonly Dictionary<string, Func<JArray, JToken>> _methods = new Dictionary<string, Func<JArray, JToken>>();
        private readonly Dictionary<int, string> _answers = new Dictionary<int, string>();
        private readonly Queue<int> _answerOrder = new Queue<int>();
        private string _newSession;

        public Rpc(GameState state)
        {
            _state = state;
            _commands = new Commands(state);

            // user
            _methods["validateVersion"] = ValidateVersion;
            _methods["loginAction"] = LoginAction;
            _methods["validateLogin"] = ValidateLogin;
            _methods["getUser"] = GetUser;
            _methods["deleteUser"] = DeleteUser;
            _methods["getAllUsers"] = GetAllUsers;
            // park, templates, util, batches
            _methods["getCompleteParkOfUser"] = GetCompleteParkOfUser;
            _methods["getTemplates"] = GetTemplates;
            _methods["getLastRecacheDate"] = p => _state.Settings["last_recache_date"];
            _methods["getLocalizationPart"] = GetLocalizationPart;
            _methods["getLocalization"] = GetLocalization;
            _methods["executeBatch"] = p => _commands.ExecuteBatch((JArray)p[0], (string)p[1]);
            // friends
            _methods["getFriends"] = GetFriends;
            _methods["getFriendSuggestions"] = GetFriendSuggestions;
            _methods["createInvite"] = CreateInvite;
            _methods["acceptInvite"] = AcceptInvite;
            _methods["removeInvite"] = RemoveInvite;
            _methods["sendMessage"] = SendMessage;
            _methods["getMessages"] = GetMessages;
            // trade
            _methods["getTradeSlots"] = p => _state.Trade["slots"].DeepClone();
            _methods["getOffers"] = p => _state.Trade["offers"].DeepClone();
            _methods["cancelOffer"] = CancelOffer;
            _methods["declineOffer"] = DeclineOffer;
            _methods["getInsertPrice"] = p => _state.Trade["insert_price"].DeepClone();
            // errors the client reports
            _methods["logError"] = LogError;
        }

        /// <summary>
        /// Answers one request; newSession is the session a login opened, to be set as the PHPSESSID cookie.
        /// </summary>
        public string Handle(string body, string session, out string newSession)
        {
            _newSession = null;
            JObject request;
            try
            {
                request = JObject.Parse(body);
            }
            catch (JsonReaderException e)
            {
                newSession = null;
                return Error(null, -32700, "parse error: " + e.Message);
            }

            var id = request["id"];
            string answer;
            if (id != null && id.Type == JTokenType.Integer && (bool?)request["resend"] == true && _answers.TryGetValue((int)id, out answer))
            {
                newSession = null;
                return answer;
            }

            var method = (string)request["method"];
            var parameters = request["params"] as JArray ?? new JArray();
            var batch = method == "executeBatch" ? parameters.FirstOrDefault() as JArray : null;
            Console.WriteLine("server: " + method + (batch == null ? string.Empty : " " + string.Join(", ", batch.Select(e => (string)e["command_name"] ?? (string)e["action"]))));
            try
            {
                CheckSession(method, session);
                answer = new JObject { { "id", id }, { "result", Invoke(method, parameters) } }.ToString(Formatting.None);
            }
            catch (RpcError e)
            {
                answer = Error(id, e.Code, e.Message);
            }
            catch (Exception e) when (e is InvalidCastException || e is ArgumentException || e is NullReferenceException || e is FormatException)
            {
                answer = Error(id, InvalidParams, method + ": " + e.Message);
            }

            if (id != null && id.Type == JTokenType.Integer)
            {
                Remember((int)id, answer);
            }
            newSession = _newSession;
            return answer;
        }

        /// <summary>
        /// Calls a method by name (also for the requests of getTemplates: "service.method" templates first).
        /// </summary>
        public JToken Invoke(string method, JArray parameters, string service = null)
        {
            if (service != null)
            {
                var template = _state.Template(service, method);
                if (template != null)
                {
                    return template.DeepClone();
                }
            }
            Func<JArray, JToken> handler;
            if (method == null || !_methods.TryGetValue(method, out handler))
            {
                throw new RpcError(MethodNotFound, "unknown method " + (service != null ? service + "." : string.Empty) + method);
            }
            return handler(parameters);
        }

        private void CheckSession(string method, string session)
        {
            if (Open.Contains(method))
            {
                return;
            }
            if (_state.Session == null)
            {
                throw new RpcError(NotLoggedIn, "not logged in");
            }
            if (!string.IsNullOrEmpty(session) && session != _state.Session)
            {
                throw new RpcError(LoggedInElsewhere, "logged in on another device");
            }
        }

        private void Remember(int id, string answer)
        {
            if (!_answers.ContainsKey(id))
            {
                _answerOrder.Enqueue(id);
            }
            _answers[id] = answer;
            while (_answerOrder.Count > 100)
            {
                _answers.Remove(_answerOrder.Dequeue());
            }
        }

        private static string Error(JToken id, int code, string message)
        {
            // the client takes any answer holding the word "exception" for a server crash report
            message = message.Replace("exception", "error");
            return new JObject { { "id", id }, { "error", new JObject { { "code", code }, { "message", message } } } }.ToString(Formatting.None);
        }

        #region user

        /// <summary>
        /// The player; the client seeds its random numbers with the user's seed, and so does the server.
        /// </summary>
        private JToken GetUser(JArray p)
        {
            _state.SeedRandom();
            return _state.User.DeepClone();
        }

        private JToken ValidateVersion(JArray p)
        {
            string hash = (string)p[0];
            string platform = (string)p[2];
            string salt = (string)_state.Settings["version_salt"];
            return _state.Settings["supported_versions"].Any(v => Md5((string)v + platform + salt) == hash);
        }

        private JToken LoginAction(JArray p)
        {
            string identifier = (string)p[0];
            var account = _state.Account;
            if (string.IsNullOrEmpty(identifier))
            {
                return LoginAnswer("-1");
            }
            bool knownDevice = (string)account["device_id"] != null;
            if (!knownDevice)
            {
                account["device_id"] = identifier;
            }
            else if ((string)account["device_id"] != identifier)
            {
                return LoginAnswer("-1");
            }
            return Login(p[1], knownDevice);
        }

        private JToken ValidateLogin(JArray p)
        {
            string login = (string)p[0];
            string password = (string)p[1];
            if (login != (string)_state.Account["login"])
            {
                return LoginAnswer("-1");
            }
            if (password != (string)_state.Account["password"])
            {
                return LoginAnswer("-3");
            }
            return Login(p[3], false);
        }

        private JToken Login(JToken clientData, bool knownDevice)
        {
            string loginType = LoginType(clientData);
            if (loginType == "forcenew")
            {
                var account = _state.Account;
                _state.Reset();
                _state.Account["device_id"] = account["device_id"];
            }
            else if (loginType == "freshinstall" && knownDevice && ((long?)_state.User["current_xp"] ?? 0) > 0)
            {
                // a new installation on a device that already has a player with progress: continue or start anew
                return LoginAnswer("66");
            }

            _state.Session = Guid.NewGuid().ToString("N");
            _newSession = _state.Session;
            return LoginAnswer("1");
        }

        private static string LoginType(JToken clientData)
        {
            var data = clientData as JObject;
            var type = data == null ? null : data.GetValue("Logintype", StringComparison.OrdinalIgnoreCase);
            if (type == null)
            {
                return "standard";
            }
            if (type.Type == JTokenType.Integer)
            {
                return new[] { "standard", "freshinstall", "forcenew" }[(int)type];
            }
            return ((string)type).ToLowerInvariant();
        }

        private JToken LoginAnswer(string auth)
        {
            var loca = new JObject();
            foreach (var key in (JArray)_state.Settings["pre_login_loca"])
            {
                loca[(string)key] = _state.Loca[(string)key] ?? string.Empty;
            }
            // the login messages are joined with a reason text that may be the empty key
            loca[string.Empty] = string.Empty;
            return new JObject
            {
                { "Auth", auth },
                { "loca", loca },
                { "server_time", DateTimeOffset.FromUnixTimeSeconds(_state.Clock()).UtcDateTime }
            };
        }

        private JToken DeleteUser(JArray p)
        {
            _state.Reset();
            _state.Account["device_id"] = null;
            _state.Session = null;
            return true;
        }

        private JToken GetAllUsers(JArray p)
        {
            var users = new JArray { new JObject { { "user_id", _state.UserId }, { "Username", _state.User["login"] }, { "UUid", _state.Account["device_id"] } } };
            foreach (var user in (JArray)_state.Friends["users"])
            {
                users.Add(new JObject { { "user_id", user["_id"] }, { "Username", user["login"] } });
            }
            return users;
        }

        #endregion

        #region park, templates, localization

        /// <summary>
        /// The player's park, or the park of an accepted friend (friends.json "parks" by user id).
        /// </summary>
        private JToken GetCompleteParkOfUser(JArray p)
        {
            var userId = p.Count > 0 ? (string)p[0] : null;
            if (userId == null || userId == "0" || userId == _state.UserId)
            {
                return new JObject { { "park", _state.Park.DeepClone() } };
            }
            var friend = Relations.OfType<JObject>().FirstOrDefault(r => (string)Entry(r, false)["user_id"] == userId
                && (int)Entry(r, false)["State"] == 3 && (int)Entry(r, true)["State"] == 3);
            var park = _state.Friends["parks"] == null ? null : _state.Friends["parks"][userId];
            if (friend == null || park == null)
            {
                throw new RpcError(InvalidParams, "no park of user " + userId + " to visit");
            }
            // the visit offers the friend's job (the client starts a minigame in every park it visits): its job
            // done is accepted once (Commands.Friends.cs)
            Entry(friend, true)["job_open"] = true;
            return new JObject { { "park", park.DeepClone() } };
        }

        private JToken GetTemplates(JArray p)
        {
            var results = new JArray();
            foreach (var request in (JArray)p[0])
            {
                results.Add(Invoke((string)request["method"], new JArray(), (string)request["service"]));
            }
            return results;
        }

        private JToken GetLocalizationPart(JArray p)
        {
            int count = (int)p[0];
            int offset = (int)p[1];
            var part = new JObject();
            foreach (var entry in _state.Loca.Properties().Skip(offset).Take(count))
            {
                part[entry.Name] = entry.Value;
            }
            return new JObject { { "Loca", part } };
        }

        private JToken GetLocalization(JArray p)
        {
            var request = p[0];
            string key = request.Type == JTokenType.Object ? (string)request["hash"] : (string)request;
            // a key the table does not have reads as itself
            return new JObject { { "hash", key }, { "value", _state.Loca[key] ?? key } };
        }

        #endregion

        #region friends

        private JArray Users
        {
            get { return (JArray)_state.Friends["users"]; }
        }

        private JArray Relations
        {
            get { return (JArray)_state.Friends["relations"]; }
        }

        private JObject Relation(string inviteId)
        {
            return Relations.OfType<JObject>().FirstOrDefault(r => (string)r["_id"] == inviteId);
        }

        private JObject Entry(JObject relation, bool mine)
        {
            return relation["Friends"].OfType<JObject>().First(e => ((string)e["user_id"] == _state.UserId) == mine);
        }

        private JToken GetFriends(JArray p)
        {
            int count = (int)p[0];
            int offset = (int)p[1];
            var friends = new JArray();
            int jobs = 0;
            long today = _state.Clock() / 86400;
            // a deleted relation too: the client keeps its slot locked for a day
            foreach (var relation in Relations.OfType<JObject>())
            {
                var other = Entry(relation, false);
                var user = Users.OfType<JObject>().FirstOrDefault(u => (string)u["_id"] == (string)other["user_id"]);
                if (user == null)
                {
                    continue;
                }
                var friend = (JObject)user.DeepClone();
                friend["Relation"] = relation.DeepClone();
                friends.Add(friend);

                var mine = Entry(relation, true);
                if ((int)mine["State"] == 3 && (int)other["State"] == 3 && (mine["job_done_date"] == null || (long)mine["job_done_date"] / 86400 != today))
                {
                    jobs++;
                }
            }
            return new JObject
            {
                { "offset", offset },
                { "total", friends.Count },
                { "friend_jobs", jobs },
                { "data", new JArray(friends.Skip(offset).Take(count)) }
            };
        }

        private JToken GetFriendSuggestions(JArray p)
        {
            var related = new HashSet<string>(Relations.Select(r => (string)Entry((JObject)r, false)["user_id"]));
            var suggestions = new JArray();
            foreach (var user in Users.Where(u => !related.Contains((string)u["_id"])))
            {
                suggestions.Add(new JObject
                {
                    { "_id", user["_id"] },
                    { "login", user["login"] },
                    { "current_level", user["current_level"] },
                    { "Settings", new JObject { { "avatar_id", user["avatar_id"] } } }
                });
            }
            return suggestions;
        }

        private JToken CreateInvite(JArray p)
        {
            string name = (string)p[0];
            string type = p[1].Type == JTokenType.Integer ? new[] { "username", "id", "support_id" }[(int)p[1]] : (string)p[1];
            string field = type == "id" ? "_id" : type == "support_id" ? "support_id" : "login";

            var user = Users.OfType<JObject>().FirstOrDefault(u => string.Equals((string)u[field], name, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                return InviteResult(false, "Unknown", name);
            }
            // a user the player has a relation with, even a deleted one, is not invited again (nor suggested)
            var existing = Relations.OfType<JObject>().FirstOrDefault(r => (string)Entry(r, false)["user_id"] == (string)user["_id"]);
            if (existing != null)
            {
                bool deleted = existing["Deleted"] != null && existing["Deleted"].Type != JTokenType.Null;
                return InviteResult(false, deleted ? "Deleted" : (int)Entry(existing, true)["State"] == 3 ? "Accepted" : "Invite", (string)user["login"]);
            }
            if (Relations.Count(r => r["Deleted"] == null || r["Deleted"].Type == JTokenType.Null) >= ((int?)_state.User["max_friends"] ?? 0))
            {
                return InviteResult(false, "Amount", (string)user["login"]);
            }

            Relations.Add(new JObject
            {
                { "_id", _state.NewId() },
                { "Xp", 0 },
                { "Created", _state.Clock() },
                { "Friends", new JArray
                    {
                        new JObject { { "user_id", _state.UserId }, { "State", 0 } },
                        new JObject { { "user_id", user["_id"] }, { "State", 2 } }
                    }
                }
            });
            return InviteResult(true, "User", (string)user["login"]);
        }

        private static JToken InviteResult(bool success, string state, string username)
        {
            return new JObject { { "Success", success }, { "IsEmail", false }, { "Username", username }, { "State", state } };
        }

        private JToken AcceptInvite(JArray p)
        {
            var relation = Relation((string)p[0]);
            if (relation == null || (relation["Deleted"] != null && relation["Deleted"].Type != JTokenType.Null))
            {
                return new JObject { { "Success", false }, { "Reason", "Deleted" } };
            }
            var other = Entry(relation, false);
            if ((int)Entry(relation, true)["State"] != 2)
            {
                // only an invite of the other user (the player's entry invited) can be accepted
                return new JObject { { "Success", false }, { "Reason", "Invite" } };
            }
            Entry(relation, true)["State"] = 3;
            other["State"] = 3;
            return new JObject { { "Success", true }, { "Reason", "Accepted" } };
        }

        private JToken RemoveInvite(JArray p)
        {
            var relation = Relation((string)p[0]);
            if (relation == null)
            {
                return false;
            }
            Entry(relation, true)["State"] = 4;
            relation["Deleted"] = _state.Clock();
            return true;
        }

        // the answers to sendMessage the client knows (FriendMessageResult)
        private const int MessageSent = 1;
        private const int MessageDouble = 7;

        /// <summary>
        /// Stores the player's message to a friend; the same text again as the player's last one is refused.
        /// </summary>
        private JToken SendMessage(JArray p)
        {
            string inviteId = (string)p[0];
            if (Relation(inviteId) == null)
            {
                throw new RpcError(InvalidParams, "no relation " + inviteId);
            }
            var messages = (JObject)_state.Friends["messages"];
            if (messages[inviteId] == null)
            {
                messages[inviteId] = new JArray();
            }
            var last = messages[inviteId].LastOrDefault(m => (string)m["Sender"] == _state.UserId);
            if (last != null && (string)last["Message"] == (string)p[1])
            {
                return MessageDouble;
            }
            ((JArray)messages[inviteId]).Add(new JObject { { "Sender", _state.UserId }, { "Created", _state.Clock() }, { "Message", (string)p[1] } });
            return MessageSent;
        }

        private JToken GetMessages(JArray p)
        {
            var messages = _state.Friends["messages"][(string)p[0]];
            if (messages == null)
            {
                return new JArray();
            }
            var answer = messages.DeepClone();
            // the player has read them now
            foreach (JObject message in messages)
            {
                message["read"] = true;
            }
            return answer;
        }

        #endregion

        #region trade

        private JToken CancelOffer(JArray p)
        {
            int offerId = (int)p[0];
            var slot = _state.Trade["slots"].OfType<JObject>().FirstOrDefault(s => (int?)s["trade_offer_id"] == offerId);
            if (slot == null)
            {
                return new JObject { { "success", false } };
            }
            var offer = slot["Offer"];
            slot.Remove("Offer");
            slot.Remove("trade_offer_id");
            return new JObject { { "success", true }, { "trade_offer_id", offerId }, { "Offer", offer } };
        }

        private JToken DeclineOffer(JArray p)
        {
            int offerId = (int)p[0];
            var offers = (JArray)_state.Trade["offers"];
            var offer = offers.FirstOrDefault(o => (int)o["Id"] == offerId);
            if (offer == null)
            {
                return new JObject { { "success", false } };
            }
            offer.Remove();
            return new JObject { { "success", true }, { "Id", offerId } };
        }

        #endregion

        private JToken LogError(JArray p)
        {
            var error = new JObject { { "type", p[0] }, { "message", p[1] }, { "time", _state.Clock() } };
            _state.ClientErrors.Add(error);
            Console.WriteLine("client error (" + error["type"] + "): " + error["message"]);
            return true;
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(text))).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
