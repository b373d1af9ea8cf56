/*
 * Holds one animal's saved state, read from JSON with the snake_case names given in its
 * attributes, on top of the shared park object fields. The need flags start with Care, Food and
 * Play all false, so a fresh record has no active needs.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Animals.Needs;
    using GalsaNia.Quatatia.Modules.Mongo;
    using GalsaNia.Quatatia.ValueObjects;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class VOAnimal : VOParkObject
    {
        public Dictionary<NeedType, bool> ActiveNeeds = new Dictionary<NeedType, bool> { {
                NeedType.Care,
                false
            }, {
                NeedType.Food,
                false
            }, {
                NeedType.Play,
                false
            } };

        /// <summary>
        /// TemplateId is derived from this id, which links the record to its VOAnimalTemplate.
        /// </summary>
        public MongoId animal_id { get; set; }

        public override string TemplateId
        {
            get
            {
                return (string) this.animal_id;
            }
        }

        [JsonProperty("enclosure_instance_id")]
        public string EnclosureInstanceId { get; set; }

        /// <summary>
        /// Any non-null id counts as being in an enclosure, including an empty string.
        /// </summary>
        public bool InEnclosure
        {
            get
            {
                return (this.EnclosureInstanceId != null);
            }
        }

        /// <summary>
        /// The removal and product info logic treat a null value as "not a baby".
        /// </summary>
        [JsonProperty("adult_time")]
        public EpochTime AdultTime { get; set; }

        [JsonProperty("adult_reward_granted")]
        public bool AdultRewardGranted { get; set; }

        public Gender Gender { get; set; }

        [JsonProperty("breeding_cooldown")]
        public EpochTime BreedingCooldown { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// Returns true as soon as one flag is set. Returns false for an empty dictionary.
        /// </summary>
        public bool AnyNeedActive()
        {
            foreach (KeyValuePair<NeedType, bool> keyValuePair in this.ActiveNeeds)
            {
                if (keyValuePair.Value)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
