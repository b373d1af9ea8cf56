/*
 * Plays cutscene prefabs requested over the message bus and keeps the user's list of finished
 * cutscene ids. A StartCutsceneMessage starts playback at once. If another cutscene is playing, a
 * popup is open or input is not in default mode, the message is pushed on a stack that Update
 * drains one request per frame. Starting instantiates the prefab, binds the supplied actors to
 * placeholder tracks, hides the configured objects and disables physics raycasting. The Cutscene's
 * finished event undoes these steps, restores the actors and chains the next pending request.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using CinemaDirector;
using GalsaNia.Quatatia.Input;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Cutscenes.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.Cutscenes
{
    public class CutsceneComponent : ViewModelBehavior, ICutsceneManager
    {
        /// <summary>
        /// Must be assigned, though it may be empty, because it is iterated on every start and
        /// every finish.
        /// </summary>
        public List<GameObject> DeactivateComponents;

        /// <summary>
        /// Pending start requests. Because this is a stack, the most recently blocked request is
        /// replayed first.
        /// </summary>
        private Stack<StartCutsceneMessage> _cutsceneQueue = new Stack<StartCutsceneMessage>();
        private Cutscene _currentCutscene;
        private string _currentCutsceneId;
        /// <summary>
        /// Actors of the running cutscene, kept so the finished handler can restore each one's
        /// original transform. Null when the request had no actors.
        /// </summary>
        private List<CutsceneActorReference> _currentActorReferences;
        private bool _blockedByPopup;
        /// <summary>
        /// Null until UserDataReceivedMessage arrives, so IsCutsceneFinished and
        /// AddFinishedCutscene need that message to have been handled first.
        /// </summary>
        private List<string> _finishedCutsceneIds;

        private Camera _mainCamera;
        private PhysicsRaycaster _raycaster;

        private IInputManager _inputManager;

        /// <summary>
        /// Bus subscriptions are handed to the base class's cleanup list. The input manager is
        /// resolved here for the blocking check.
        /// </summary>
        protected override void registerServices()
        {
            base.registerServices();

            AddSubscribtionForCleanup(_bus.Subscribe<StartCutsceneMessage>(OnStartCutscene));
            AddSubscribtionForCleanup(_bus.Subscribe<PopupOpenedMessage>(OnPopupOpened));
            AddSubscribtionForCleanup(_bus.Subscribe<PopupClosedMessage>(OnPopupClosed));
            AddSubscribtionForCleanup(_bus.Subscribe<UserDataReceivedMessage>(OnUserDataReceived));

            _inputManager = _serviceLocator.GetService<IInputManager>();
        }

        public override void OnAwake()
        {
            base.OnAwake();
            // Registers this instance as the ICutsceneManager singleton. CutsceneFinishedCommand
            // and CutsceneFinishedCondition resolve the manager through ServiceLocator.
            ServiceLocator.Instance.RegisterSingleton<ICutsceneManager, CutsceneComponent>(null, this);

            _mainCamera = Camera.main;
            // The main camera must carry a PhysicsRaycaster, because it is toggled off during
            // playback to stop scene clicks.
            _raycaster = _mainCamera.GetComponent<PhysicsRaycaster>();
        }

        private void OnUserDataReceived(UserDataReceivedMessage msg)
        {
            // The list is copied so later additions don't alter the user data object. A null list
            // becomes an empty one.
            _finishedCutsceneIds = msg.UserData.FinishedCutscenes == null ? new List<string>() : new List<string>(msg.UserData.FinishedCutscenes);
        }

        private bool CutsceneBlocked()
        {
            // A cutscene may start only when none is playing, no popup is open and input is in
            // default mode.
            return _currentCutscene != null || _blockedByPopup || !_inputManager.IsDefaultInputMode();
        }

        private void OnStartCutscene(StartCutsceneMessage msg)
        {
            if (CutsceneBlocked())
            {
                // Parked until Update or the finished handler finds the component unblocked.
                _cutsceneQueue.Push(msg);
                return;
            }

            foreach (var deactivateComponent in DeactivateComponents)
            {
                deactivateComponent.SetActive(false);
            }

            // Throws when no prefab exists for the id. By then the configured objects have already
            // been hidden.
            GameObject cutsceneGameObject = LoadCutscene(msg.CutsceneId, msg.Position);
            _currentCutscene = cutsceneGameObject.GetComponent<Cutscene>();
            var placeholders = cutsceneGameObject.GetComponentsInChildren<CutscenePlaceHolder>();
            _currentActorReferences = msg.Actors;
            if (msg.Actors != null)
            {
                // Each placeholder takes the first actor in the list with the same ActorType. A
                // placeholder with no match stays active, and its track keeps the actor authored
                // in the prefab.
                foreach (var ph in placeholders)
                {
                    CutsceneActorReference reference = null;
                    foreach (var actorRef in msg.Actors)
                    {
                        if (actorRef.ActorType == ph.ActorType)
                        {
                            reference = actorRef;
                            break;
                        }
                    }

                    if (reference != null)
                    {
                        // The placeholder's parent must hold an ActorTrackGroup. Its Actor is
                        // redirected to the real object, the object is moved onto the
                        // placeholder's pose, and then the placeholder is hidden.
                        var track = ph.gameObject.transform.parent.GetComponent<ActorTrackGroup>();
                        track.Actor = reference.ActorGameObject.transform;
                        reference.ActorGameObject.transform.position = ph.gameObject.transform.position;
                        reference.ActorGameObject.transform.rotation = ph.gameObject.transform.rotation;
                        ph.gameObject.SetActive(false);
                    }
                }
            }
            _currentCutsceneId = msg.CutsceneId;

            // Without a Cutscene component on the prefab root, none of the playback steps below
            // run.
            if (_currentCutscene != null)
            {
                _bus.Publish(new CutsceneStartedMessage(msg.CutsceneId, msg.Position, this, msg.Actors));
                _currentCutscene.Play();
                // The finished handler releases the blocked state and starts the next queued
                // request.
                _currentCutscene.CutsceneFinished += OnCutsceneFinished;
                _bus.Publish(new HideContextMenuMessage(this, null));
                // Scene clicks stay disabled until the last chained cutscene ends.
                _raycaster.enabled = false;
                // The id is recorded as finished when playback starts. The command calls back into
                // AddFinishedCutscene on the registered manager.
                var command = new CutsceneFinishedCommand(_currentCutsceneId);
                command.Execute();
            }
        }

        private void OnCutsceneFinished(object sender, CutsceneEventArgs e)
        {
            foreach (var deactivateComponent in DeactivateComponents)
            {
                deactivateComponent.SetActive(true);
            }

            string cutsceneName = _currentCutscene.name;

            // Unity defers Destroy to the end of the frame, so the cutscene's transform can still
            // be read for the message below.
            UnityEngine.Object.Destroy(_currentCutscene.gameObject);

            if (_currentActorReferences != null)
            {
                foreach (var actor in _currentActorReferences)
                {
                    // FinalPosition keeps where the cutscene left the actor before the actor snaps
                    // back to its pre-cutscene pose. Listeners of CutsceneFinishedMessage receive
                    // this list.
                    actor.FinalPosition = actor.ActorGameObject.transform.position;
                    actor.ActorGameObject.transform.position = actor.OriginalPosition;
                    actor.ActorGameObject.transform.rotation = actor.OriginalRotation;
                }
            }

            _bus.Publish(new CutsceneFinishedMessage(_currentCutsceneId, _currentCutscene.transform.position, this, _currentActorReferences));
            // Cleared before chaining so CutsceneBlocked no longer sees a running cutscene.
            _currentCutscene = null;

            if (_cutsceneQueue.Count > 0)
            {
                // Chains directly, without the end-of-frame delay Update uses. If a popup or the
                // input mode still blocks, the request goes back on the stack.
                OnStartCutscene(_cutsceneQueue.Pop());
            }
            else
            {
                // Camera and raycaster are re-enabled only when nothing is left to play.
                _mainCamera.enabled = true;
                _raycaster.enabled = true;
            }
        }

        private GameObject LoadCutscene(string name, Vector3 position)
        {
            // Prefabs load from a Resources folder by id. For example, id intro loads
            // Prefabs/Cutscenes/intro.
            string path = string.Format("Prefabs/Cutscenes/{0}", name);
            var prefab = Resources.Load<GameObject>(path);
            if (prefab != null)
            {
                // Instantiated under this component with its local transform kept, then moved to
                // the requested world position and named after the id.
                var go = Instantiate(prefab, gameObject.transform, false);
                go.name = name;
                go.transform.position = position;
                return go;
            }
            else
            {
                throw new Exception("No prefab found for notification " + name);
            }
        }

        private void OnPopupOpened(PopupOpenedMessage msg)
        {
            _blockedByPopup = true;
        }

        private void OnPopupClosed(PopupClosedMessage msg)
        {
            _blockedByPopup = false;
        }

        /// <summary>
        /// Replays at most one pending request per frame once unblocked, starting it at the end of
        /// that frame.
        /// </summary>
        private void Update()
        {
            if (!CutsceneBlocked() && _cutsceneQueue.Count > 0)
            {
                var msg = _cutsceneQueue.Pop();
                StartCoroutine(DelayedCustsceneStart(msg));
            }
        }

        private System.Collections.IEnumerator DelayedCustsceneStart(StartCutsceneMessage msg)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            OnStartCutscene(msg);
        }

        public bool IsCutscenePlaying
        {
            get
            {
                return _currentCutscene != null;
            }
        }

        /// <summary>
        /// Exact string match against the finished list.
        /// </summary>
        public bool IsCutsceneFinished(string name)
        {
            return _finishedCutsceneIds.Contains(name);
        }

        public void AddFinishedCutscene(string name)
        {
            // Adding an id that is already present does nothing.
            if (!_finishedCutsceneIds.Contains(name))
                _finishedCutsceneIds.Add(name);
        }
    }

    /// <summary>
    /// Command that records a cutscene id as finished on the registered manager and adds the id to
    /// its transfer data as cutscene_id under the command name cutsceneFinished.
    /// </summary>
    internal class CutsceneFinishedCommand : AbstractCommand
    {
        private string _cutsceneId;

        public CutsceneFinishedCommand(string cutsceneId)
        {
            _cutsceneId = cutsceneId;
        }

        public override string CommandName
        {
            get
            {
                return "cutsceneFinished";
            }
        }

        protected override void ExecuteCommand()
        {
            ServiceLocator.Instance.GetService<ICutsceneManager>().AddFinishedCutscene(_cutsceneId);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("cutscene_id", _cutsceneId);
        }
    }
}
