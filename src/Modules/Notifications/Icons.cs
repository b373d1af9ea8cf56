/*
 * Holds string keys for notification and UI icons as compile-time constants, plus two lookups that
 * turn a currency or a tip category into one of those keys. Many constants share a string with
 * another one, so a key alone does not show which constant produced it. Because the members are
 * const, their values are copied into calling assemblies at compile time, and a changed value
 * reaches only code that is rebuilt.
 */
using GalsaNia.Quatatia.Modules.Tips;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public static class Icons
    {
        public const string TASK_DONE = "quest_finished";
        public const string TASK_NEW = "quest_new";
        public const string FRIENDS = "icon_friends";
        public const string EMPLOYEES = "icon_employees";
        public const string ASSIGN_EMPLOYEE = "mitarbeiter_einstellen";
        public const string ASSIGN_ZOOKEEPER = "tierpflegerin_zuweisen";
        public const string CALENDAR = "calendar";
        public const string CLOCK = "icon_alarm_clock";
        /// <summary>
        /// ANIMAL's key is reused by ICON_TIP_CATEGORY_ANIMALS below.
        /// </summary>
        public const string ANIMAL = "icon_category_animal";
        public const string CARD_PART = "puzzle-white-big";
        public const string BOOSTER = "icon_booster_premium_small";
        public const string EXTEND_ENCLOSURE = "icon_enlargen_enclosure";
        public const string BOOSTER_KEY = "icon_product_booster_key_small";
        public const string FREE_ANIMAL = "icon_free_animal";
        public const string FAREWELL = "icon_close";
        public const string ADD_ANIMAL = "icon_flat_elefant";

        /// <summary>
        /// DEFAULT holds the text "success", yet it is a different key from SUCCESS, so the two are
        /// not interchangeable.
        /// </summary>
        public const string DEFAULT = "success";
        public const string UPGRADE = "icon_level_aufstieg";
        public const string CURRENCY_PREMIUM = "icon_currency_premium";
        /// <summary>
        /// ERROR, DISCONNECT and INSUFFICIENT_BALANCE hold the same key, and ATTENTION further down
        /// holds it too, so all four cases show one icon.
        /// </summary>
        public const string ERROR = "icon_attention";
        public const string DISCONNECT = "icon_attention";
        public const string INSUFFICIENT_BALANCE = "icon_attention";
        public const string CURRENCY_DEFAULT = "icon_currency_default";
        /// <summary>
        /// SUCCESS and ICON_FINISH share one key.
        /// </summary>
        public const string SUCCESS = "icon_bestaetigen";
        public const string XP = "icon_level";

        public const string FEEDING_BUCKET = "icon_need_food";

        public const string ICON_SHOP = "icon_shop_orange";
        public const string ICON_INFO = "icon_info";
        public const string ICON_BACK_TO_INVENTORY = "icon_back_to_inventory";
        public const string ICON_FINISH = "icon_bestaetigen";
        public const string POPULARITY = "icon_besucher4";
        public const string ICON_WATER = "giessen";
        public const string ICON_WATER_MIRRORED = "giessen_gespiegelt";
        public const string ICON_REMOVE_WASTE = "kehrschaufel";
        public const string ICON_REMOVE_FROM_PARK = "einsammeln";
        public const string ATTENTION = "icon_attention";
        public const string ACCELERATE = "icon_fast_forward";
        public const string MOOD_INCREASE = "icon_mood_increase";
        public const string MOOD_DECREASE = "icon_mood_decrease";

        /// <summary>
        /// The star constants map to heart keys, and FULL_STAR shares its key with
        /// ICON_HELP_ALL_FRIENDS.
        /// </summary>
        public const string FRIEND_POINT = "icon_sun";
        public const string STAR = "icon_heart";
        public const string FULL_STAR = "2_hearts_pink";
        public const string EMPTY_STAR = "2_hearts_grey";
        public const string HALF_STAR_RIGHT = "2_hearts_l_grey";
        public const string HALF_STAR_LEFT = "2_hearts_r_grey";

        /// <summary>
        /// CHOOSE_FRIEND_GIFT's key contains a space and FRIEND_REMOVE's key contains a non-ASCII
        /// letter, so these keys only match when written and encoded exactly as here.
        /// </summary>
        public const string FRIEND_INVITE = "char_advisor_medium";
        public const string FRIEND_REMOVE = "freundschaftkündigen";
        public const string CHOOSE_FRIEND_GIFT = "geschenk rot";
        public const string FRIEND_GIFT_RECEIVED = "geschenke_blau";
        public const string FRIEND_MESSAGE = "envelope_full";
        public const string ICON_BREEDING = "icon_breeding_orange";
        public const string FAQ = "icon_faq";
        public const string SYSTEMLOG = "icon_systemlog";
        public const string QUESTS = "icon_quests";
        public const string PHOTO = "icon_take_screenshot";
        public const string ICON_MONEY_CAP = "geld_abholen";
        public const string WASTE = "icon_mood_reason_waste";
        public const string LOCK = "icon_lock_grey";

        public const string ICON_HELP_PETTING = "help_gesture_petting";
        public const string ICON_HELP_ANIMAL_RUNNING = "help_gesture_running";

        /// <summary>
        /// Tip category keys reuse the strings of other constants: ANIMALS equals ANIMAL, VISITORS
        /// equals POPULARITY, FRIENDS equals FRIENDS, and GENERAL equals FAQ. GetIconForTipCategory
        /// returns these keys.
        /// </summary>
        public const string ICON_TIP_CATEGORY_ANIMALS = "icon_category_animal";
        public const string ICON_TIP_CATEGORY_VISITORS = "icon_besucher4";
        public const string ICON_TIP_CATEGORY_SHOPS = "icon_shop";
        public const string ICON_TIP_CATEGORY_DECORATION = "icon_category_decoration";
        public const string ICON_TIP_CATEGORY_BOOSTER = "icon_truhe";
        public const string ICON_TIP_CATEGORY_EMPLOYEE = "icon_category_shop";
        public const string ICON_TIP_CATEGORY_ENCLOSURE = "icon_category_border";
        public const string ICON_TIP_CATEGORY_FRIENDS = "icon_friends";
        public const string ICON_TIP_CATEGORY_STORES = "icon_category_feature";
        public const string ICON_TIP_CATEGORY_GENERAL = "icon_faq";

        public const string ICON_HELP_ALL_FRIENDS = "2_hearts_pink";

        public const string CHAR_MANNI = "char_manni_medium";
        public const string DUST = "icon_currency_dust";

        /// <summary>
        /// All seventeen achievement keys follow the pattern icon_achievement_ plus a topic plus
        /// _expert.
        /// </summary>
        public const string ACHIEVEMENT_BREEDING_EXPERT = "icon_achievement_breeding_expert";
        public const string ACHIEVEMENT_DECORATION_EXPERT = "icon_achievement_decoration_expert";
        public const string ACHIEVEMENT_EMPLOYEE_EXPERT = "icon_achievement_employee_expert";
        public const string ACHIEVEMENT_GRASS_EXPERT = "icon_achievement_grass_expert";
        public const string ACHIEVEMENT_EXPANSION_EXPERT = "icon_achievement_expansion_expert";
        public const string ACHIEVEMENT_FEEDING_EXPERT = "icon_achievement_feeding_expert";
        public const string ACHIEVEMENT_HEARTS_EXPERT = "icon_achievement_hearts_expert";
        public const string ACHIEVEMENT_HERD_EXPERT = "icon_achievement_herd_expert";
        public const string ACHIEVEMENT_JUNGLE_EXPERT = "icon_achievement_jungle_expert";
        public const string ACHIEVEMENT_MOUNTAIN_EXPERT = "icon_achievement_mountain_expert";
        public const string ACHIEVEMENT_RARITY_EXPERT = "icon_achievement_rarity_expert";
        public const string ACHIEVEMENT_SATISFACTION_EXPERT = "icon_achievement_satisfaction_expert";
        public const string ACHIEVEMENT_SAVANNA_EXPERT = "icon_achievement_savanna_expert";
        public const string ACHIEVEMENT_LAIR_EXPERT = "icon_achievement_lair_expert";
        public const string ACHIEVEMENT_SHOP_EXPERT = "icon_achievement_shop_expert";
        public const string ACHIEVEMENT_STEPPE_EXPERT = "icon_achievement_steppe_expert";
        public const string ACHIEVEMENT_TOY_EXPERT = "icon_achievement_toy_expert";

        /// <summary>
        /// Only Currency.Premium gets the premium key. Currency.Default and any other value,
        /// including a cast integer with no enum member, return CURRENCY_DEFAULT.
        /// </summary>
        public static string GetIconForCurrency(Currency currency)
        {
            switch (currency)
            {
                case Currency.Default:
                    return CURRENCY_DEFAULT;
                case Currency.Premium:
                    return CURRENCY_PREMIUM;
                default:
                    return CURRENCY_DEFAULT;
            }
        }

        /// <summary>
        /// Eight categories map to their own keys. Any other value reaches the default branch and
        /// returns FAQ; because FAQ equals ICON_TIP_CATEGORY_GENERAL, an unmapped category shows
        /// the same icon as General.
        /// </summary>
        public static string GetIconForTipCategory(TipCategory category)
        {
            switch (category)
            {
                case TipCategory.Animals:
                    return ICON_TIP_CATEGORY_ANIMALS;
                case TipCategory.Visitors:
                    return ICON_TIP_CATEGORY_VISITORS;
                case TipCategory.Decoration:
                    return ICON_TIP_CATEGORY_DECORATION;
                case TipCategory.Booster:
                    return ICON_TIP_CATEGORY_BOOSTER;
                case TipCategory.Employee:
                    return ICON_TIP_CATEGORY_EMPLOYEE;
                case TipCategory.Enclosure:
                    return ICON_TIP_CATEGORY_ENCLOSURE;
                case TipCategory.Friends:
                    return ICON_TIP_CATEGORY_FRIENDS;
                case TipCategory.General:
                    return ICON_TIP_CATEGORY_GENERAL;
                default:
                    return FAQ;
            }
        }
    }
}
