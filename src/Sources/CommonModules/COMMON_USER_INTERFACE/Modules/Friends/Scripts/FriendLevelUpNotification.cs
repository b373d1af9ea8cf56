/*
 * Shows a friend level-up popup with text from its data, then sets off a short firework show over
 * it. ProcessData copies the content into the label. LateInit builds nine effect configs, each
 * with a random colour and a random offset, then starts a coroutine. The coroutine spawns the
 * Firework prefab for each config in turn, waiting 0.4 seconds before each, so the ninth firework
 * appears 3.6 seconds after start. The data class sets normal popup priority and overlay window
 * mode for this notification.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Effects;
using UnityEngine;
using GalsaNia.Quatatia;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendLevelUpNotification : AbstractNotification<FriendLevelUpNotificationData>
    {
        public Text Content;
        
        public GameObject Firework;

        /// <summary>
        /// Filled by PrepareFirework and only read by StartFirework, so it stays null until
        /// LateInit has run.
        /// </summary>
        private EffectConfig[] _effects { get; set; }

        protected override void ProcessData(FriendLevelUpNotificationData data)
        {
            this.Content.text = data.Content;
        }

        protected override void LateInit()
        {
            base.LateInit();
            // Must come before StartCoroutine, because the coroutine begins running inside that
            // call and enumerates _effects at once; a null array would throw there.
            this.PrepareFirework();
            base.StartCoroutine(this.StartFirework());
        }

        protected void PrepareFirework()
        {
            // Palette the random colour is drawn from, as RGB fractions in 0..1.
            var colours = new Color[]{ 
                new Color(1f, 0.92941177f, 0.52156866f),
                new Color(0.59607846f, 0.5137255f, 0.65882355f),
                new Color(0.98039216f, 0.8156863f, 0.627451f),
                new Color(0.87058824f, 0.54901963f, 0.56078434f),
                new Color(0.6901961f, 0.84313726f, 0.9098039f)
            };
            // Each coordinate gets a magnitude from 200 up to but not including 600 (Unity's
            // integer Random.Range excludes its upper bound), for both x and y despite the names.
            // A negative range such as (-600, -200) mirrors the offset to the other side.
            int minY = 200;
            int maxY = 600;

            // Each entry picks its own sign per axis, spreading the bursts over the four diagonal
            // regions, for example (-350, 420) for the upper-left.
            this._effects = new EffectConfig[]
                {
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(-maxY, -minY), UnityEngine.Random.Range(-maxY, -minY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(minY, maxY), UnityEngine.Random.Range(minY, maxY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(-maxY, -minY), UnityEngine.Random.Range(minY, maxY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(minY, maxY), UnityEngine.Random.Range(-maxY, -minY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(minY, maxY), UnityEngine.Random.Range(minY, maxY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(-maxY, -minY), UnityEngine.Random.Range(minY, maxY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(-maxY, -minY), UnityEngine.Random.Range(-maxY, -minY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(minY, maxY), UnityEngine.Random.Range(minY, maxY))
                    },
                    new EffectConfig
                    {
                        EffectColor = colours[UnityEngine.Random.Range(0, colours.Length - 1)],
                        Position = new Vector2(UnityEngine.Random.Range(-maxY, -minY), UnityEngine.Random.Range(minY, maxY))
                    }
                };
        }
        
        private IEnumerator StartFirework()
        {
            // Waiting before each spawn, not after, puts a 0.4 second gap before the first
            // firework as well.
            foreach (var effect in this._effects)
            {
                yield return new WaitForSeconds(0.4f);
                this.ShowFirework(effect);
            }
        }
        
        private void ShowFirework(EffectConfig c)
        {
            // With worldPositionStays false the copy is parented to this notification and keeps
            // its prefab-local transform until the next line overrides it.
            GameObject firework = Instantiate<GameObject>(this.Firework, base.transform, false);
            // Sets the world position, not the local one, from the config's offsets with z at 0.
            // Position is read through .Value, so every config must have it set, as each one built
            // above does.
            firework.transform.position = new Vector3(c.Position.Value.x, c.Position.Value.y, 0f);
        }
    }
    
    /// <summary>
    /// Marks this notification as normal priority and shown as an overlay; it carries no fields of
    /// its own beyond the base data.
    /// </summary>
    public class FriendLevelUpNotificationData : BaseNotificationData
    {
		public override PopupPriority Priority {
			get {
				return PopupPriority.PRIORITY_NORMAL;
			}
		}

		public override WindowMode WindowMode {
			get {
                return WindowMode.ShowOverlay;
			}
		}
    }
}
