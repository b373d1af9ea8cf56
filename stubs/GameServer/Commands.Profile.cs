// Stand-in for the game's server: the player's profile (avatar), the rewards the support grants, and the
// debug build's commands (an action executed), the photos shared.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        partial void RegisterProfile()
        {
            _handlers["changeAvatar"] = ChangeAvatar;
            _handlers["fetchSupportReward"] = FetchSupportReward;
            _handlers["executeAction"] = ExecuteAction;
            _handlers["photoShared"] = PhotoShared;
        }

        private JObject ChangeAvatar(JObject data)
        {
            var avatar = new JObject { { "Gender", data["gender"] } };
            foreach (var part in new[] { "hair_id", "headdress_id", "upper_cloth_id", "lower_cloth_id", "shoe_id", "skin_id" })
            {
                avatar[part] = data[part];
            }
            _state.User["Avatar"] = avatar;
            return Done();
        }

        /// <summary>
        /// The debug build's action, executed by the client (its type, fields and params): one of the actions the
        /// server grants (GrantRewards) is applied to the player's state; any other is answered not done.
        /// </summary>
        private JObject ExecuteAction(JObject data)
        {
            if (!GrantedActions.Contains((string)data["type"]))
            {
                return Failed("action " + data["type"] + " is not executed here");
            }
            return Reward(new JArray(data), new JArray(data["client_params"]));
        }

        // the actions GrantRewards applies
        private static readonly string[] GrantedActions = { "GrantBalanceAction", "AddProductAction", "GrantXpAction", "AddBoosterAction" };

        /// <summary>
        /// The player shared a photo of the park: the statistic the client counts too (photos_shared) goes up.
        /// </summary>
        private JObject PhotoShared(JObject data)
        {
            var statistics = (JObject)_state.User["Statistics"];
            statistics["photos_shared"] = ((int?)statistics["photos_shared"] ?? 0) + 1;
            return Done();
        }

        /// <summary>
        /// The support rewards the player has not fetched yet (a simulation hands them to the client).
        /// </summary>
        private JArray PendingSupportRewards()
        {
            var rewards = (JArray)_state.User["support_rewards"] ?? new JArray();
            return new JArray(rewards.Where(r => r["fetched"] == null).Select(r => r.DeepClone()));
        }

        /// <summary>
        /// The player takes a support reward: it is marked fetched (granted once) and its balances are credited.
        /// </summary>
        private JObject FetchSupportReward(JObject data)
        {
            var rewards = (JArray)_state.User["support_rewards"] ?? new JArray();
            var reward = rewards.FirstOrDefault(r => (string)r["_id"] == (string)data["support_reward_id"]);
            if (reward == null || reward["fetched"] != null)
            {
                return Failed("no support reward " + data["support_reward_id"] + " to fetch");
            }
            reward["fetched"] = _state.Clock();
            return Reward(reward["actions"], data["action_params"]);
        }

        private JObject Reward(JToken actions, JToken parameters)
        {
            GrantRewards(actions, parameters);
            return Done();
        }

        // the game's currencies in their order (the client sends a currency as its number)
        private enum Currencies
        {
            Default,
            Premium,
            Dust,
            Friend_point,
            Event
        }
    }
}
