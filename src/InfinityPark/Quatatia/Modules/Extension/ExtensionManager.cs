/*
 * Service that owns the extension templates and the current park's extension state, and exposes
 * queries and actions over them. Templates arrive through the template request and also set the
 * bounds rectangle. SetPark rebuilds a 512x512 grid of unlocked cells from the park's unlocked
 * ids. Buying goes through ShowParkExtensionPopup, which checks prerequisites and hands a
 * BuyExtensionRequest to the payment manager. ExtendPark moves an id from the available list to
 * the unlocked list and announces the change on the bus. Lists of available and unlocked ids live
 * in the park manager's ParkData, not in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Extension.Commands;
using GalsaNia.Quatatia.Modules.Extension.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Extension
{
    public class ExtensionManager : InitializableService, IExtensionManager, ITemplateRequester
    {
        public ExtensionManager(IMessageBus bus,
            IProductManager productManager, IPaymentManager paymentManager, IDialogueManager dialogueManager,
            IInstanceManager instanceManager) : base(bus)
        {
            _productManager = productManager;
            // The park manager is read from the current instance at construction time; SetPark
            // reads it again so it follows the current instance.
            _parkManager    = ServiceLocator.Instance.GetService<IInstanceManager>().Current.ParkManager;
            _dialogueManager = dialogueManager;
            _paymentManager  = paymentManager;
            _instanceManager = instanceManager;
            _taskManager     = ServiceLocator.Instance.GetService<ITaskManager>();
            // One bounds object is created here and reset in place when templates arrive, so
            // callers of GetAccessibleBounds share it.
            _bounds          = new Rectangle2D(0, 0, 0, 0, 0, 0);
        }

        public override int PriorityNum => 3;

        protected override IEnumerable<IInitializable> Dependencies
        {
            get {
                // Declares the product manager as the only dependency for this service's
                // initialization.
                return new[] {_productManager};
            }
        }

        public bool Enabled
        {
            // Reports true only when enabling is switched on and the current park instance belongs
            // to the user.
            get => _enabled && _instanceManager.Current.IsOwn;

            set {
                _enabled = value;
                // The message carries the raw switch value, which can be true while the getter
                // returns false on a park the user does not own.
                _bus.Publish(new ParkExtensionsEnabledChangedMessage(this, _enabled));
            }
        }

        protected override void InitializeSelf()
        {
            if (_extensions == null)
            {
                // Templates may already have arrived through OnGetExtensionResult, so an existing
                // list is kept.
                _extensions = new List<VOParkExtension>();
            }

            this.Enabled = true;

            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        public void SetPark(IPark park)
        {
            // ParkManager is read from the current instance, not from the park argument.
            this._parkManager = _instanceManager.Current.ParkManager;

            // A fresh grid is allocated on every call, so cells unlocked in a previous park do not
            // carry over.
            _map = new byte[512, 512];
            for (var x = 0; x < 512; x++)
            {
                for (var y = 0; y < 512; y++)
                {
                    _map[x, y] = 0;
                }
            }

            foreach (var extensionId in park.UnlockedExtensions)
            {
                UnlockArea(extensionId);
            }
        }

        /// <summary>
        /// Marks each cell of the extension's rectangle as unlocked. For CellX 10, Width 4, CellY
        /// 20, Height 2 it sets x 10 to 13 and y 20 to 21. An unknown id changes nothing.
        /// </summary>
        private void UnlockArea(MongoId extensionId)
        {
            var ext = GetExtension(extensionId);

            if (ext != null)
            {
                for (var x = ext.CellX; x < ext.CellX + ext.Width; x++)
                {
                    for (var y = ext.CellY; y < ext.CellY + ext.Height; y++)
                    {
                        _map[x, y] = 1;
                    }
                }
            }
        }

        /// <summary>
        /// The park data is updated before the messages go out, so subscribers that query this
        /// manager see the new state.
        /// </summary>
        public void ExtendPark(string extensionId)
        {
            _parkManager.ParkData.UnlockedExtensions.Add(extensionId);
            _parkManager.ParkData.AvailableExtensions.Remove(extensionId);

            UnlockArea(extensionId);

            this._bus.Publish(new ParkExtendedMessage(this, this._parkManager.ParkData, extensionId));
            this._bus.Publish(new AvailableExtensionsChangedMessage(this));
        }

        /// <summary>
        /// Publishes a firework effect at the centre of the extension and returns the extension.
        /// For CellX 10, Width 4, CellY 20, Height 6 the effect sits at (12, 0, -23), with the cell
        /// y turned into negative world z.
        /// </summary>
        public IParkExtension ShowFireWork(string extensionId)
        {
            var   ext      = GetExtension(extensionId);
            var   eScale   = new Vector3(1, 1, 1);
            var   ePos     = new Vector3(ext.CellX + (ext.Width / 2f), 0, -ext.CellY - (ext.Height / 2f));
            var   ve       = new ParticleVisualEffect(ePos, eScale, "3DFirework");
            var   emsg     = new EffectMessage(this, ve);
            _bus.Publish(emsg);

            return ext;
        }

        public bool IsPositionUnlocked(int x, int y)
        {
            // Negative coordinates return false before the grid is read. A cell counts as unlocked
            // only when its value is 1.
            return x >= 0 && y >= 0 && _map[x, y] == 1;
        }

        public IEnumerable<IParkExtension> GetUserExtensions()
        {
            // Filters the templates to those whose id is in the park's unlocked list.
            return _extensions.Where(e => HasUserExtension(e.id)).Cast<IParkExtension>();
        }

        public IEnumerable<string> GetAvailableExtensions()
        {
            return _parkManager.ParkData.AvailableExtensions;
        }


        /// <summary>
        /// Linear scan of the unlocked ids. Returns false when no park data is set.
        /// </summary>
        public bool HasUserExtension(string extensionId)
        {
            if (_parkManager.ParkData == null) return false;
            foreach (var e in _parkManager.ParkData.UnlockedExtensions)
            {
                if (e == extensionId) return true;
            }

            return false;
        }
        
        public bool HasUserExtension(IEnumerable<string> extensionIds)
        {
            // A null list counts as fulfilled. An empty list returns false. Otherwise one owned id
            // is enough.
            if (extensionIds == null) return true;
            foreach (var e in extensionIds)
            {
                if (HasUserExtension(e)) return true;
            }

            return false;
        }        

        public bool ExtensionAvailable(string extensionId)
        {
            if (_parkManager.ParkData == null) return false;
            foreach (var e in _parkManager.ParkData.AvailableExtensions)
            {
                if (e == extensionId) return true;
            }

            return false;
        }

        public void MakeExtensionAvailable(string extensionId)
        {
            // Adding is skipped for an id already present, so the list has no duplicates and the
            // message goes out only on a real change.
            if (_parkManager.ParkData.AvailableExtensions.Contains(extensionId)) return;

            _parkManager.ParkData.AvailableExtensions.Add(extensionId);

            this._bus.Publish(new AvailableExtensionsChangedMessage(this));
        }

        /// <summary>
        /// The coordinates are ignored; every call returns the same bounds of all templates.
        /// </summary>
        public Rectangle2D GetAccessibleBounds(int x, int y)
        {
            return _bounds;
        }


        public IParkExtension GetExtension(MongoId extensionId)
        {
            // Matches on _id and returns null when there is no match. String ids reach this method
            // through the conversion to MongoId.
            return _extensions.FirstOrDefault(c => c._id == extensionId);
        }

        public IEnumerable<IParkExtension> GetExtensions()
        {
            return _extensions.Cast<IParkExtension>();
        }

        /// <summary>
        /// Needs the id in the available list and every id in PrevExtensions owned. With no
        /// prerequisites, being available is enough.
        /// </summary>
        private bool UnlockPrerequisitesFulfilled(IParkExtension extension)
        {
            var requirementsFullfilled = _parkManager.ParkData.AvailableExtensions.Contains(extension.id);
            foreach (var extensionReq in extension.PrevExtensions)
            {
                if (!this.HasUserExtension(extensionReq))
                {
                    requirementsFullfilled = false;
                    break;
                }
            }

            return requirementsFullfilled;
        }

        public void ShowParkExtensionPopup(IParkExtension extension)
        {
            // Does nothing when disabled, which also covers parks the user does not own.
            if (!this.Enabled)
            {
                return;
            }
            
            if (this.UnlockPrerequisitesFulfilled(extension))
            {
                var request = new BuyExtensionRequest(extension);

                // show popup and handle interaction
                request.ShowConfirmationPopup(Loca.Get("popup_buy_extension_title"),
                    Loca.Get("popup_buy_extension_content"), notification => {
                        // Payment runs only from the confirmation callback, so nothing is charged
                        // until the user confirms.
                        _paymentManager.ExecuteRequest(request);
                    }, "char_manni_medium",
                    null, "alert_button_yes");
            }
            else
            {
                var title   = Loca.Get("popup_buy_extension_prerequisite_not_fulfilled_title");
                var content = Loca.Get("popup_buy_extension_prerequisite_not_fulfilled_content");
                this._bus.Publish(new ShowTextMessage(this, content, title, "char_manni_medium"));
            }
        }

        public ITemplateRequest GetRequest()
        {
            // Asks the template service for "getExtensions" in the "extension" category and routes
            // the list to OnGetExtensionResult.
            return new TemplateRequest<List<VOParkExtension>>(this.OnGetExtensionResult, "extension", "getExtensions");
        }

        /// <summary>
        /// Replaces the templates and computes the rectangle enclosing all of them. For extensions
        /// at (0,0) sized 10x10 and at (10,5) sized 8x10, the minimum is (0,0) and the maximum
        /// (18,15), so the bounds become 0,0,18,15. With an empty list the minima stay at
        /// Int32.MaxValue and the size comes out negative.
        /// </summary>
        private void OnGetExtensionResult(List<VOParkExtension> result, bool loadedFromCache)
        {
            this._extensions = result;
            int minX         = Int32.MaxValue;
            int minY         = Int32.MaxValue;
            int maxX         = 0;
            int maxY         = 0;

            foreach (var ext in _extensions)
            {
                if (ext.CellX < minX)
                {
                    minX = ext.CellX;
                }

                if (ext.CellY < minY)
                {
                    minY = ext.CellY;
                }


                if (ext.CellX + ext.Width > maxX)
                {
                    maxX = ext.CellX + ext.Width;
                }

                if (ext.CellY + ext.Height > maxY)
                {
                    maxY = ext.CellY + ext.Height;
                }
            }

            this._bounds.Reset(minX, minY, maxX - minX, maxY - minY, 0, 0);
        }

        private List<VOParkExtension> _extensions;
        private IProductManager       _productManager;
        private IParkManager          _parkManager;
        private IDialogueManager      _dialogueManager;
        private IPaymentManager       _paymentManager;
        private ITaskManager          _taskManager;
        /// <summary>
        /// Indexed [x, y]. 1 marks an unlocked cell and 0 a locked one. It stays null until SetPark
        /// runs.
        /// </summary>
        private byte[,]               _map;

        private IInstanceManager _instanceManager;

        private Rectangle2D _bounds;
        private bool        _enabled;
    }
}
