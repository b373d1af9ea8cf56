// The host's part, standing in for the Unity player (not the game): it loads the game's scene (the objects
// and scripts the scene holds, named as a scene file names them) and the prefabs the park's objects, the effects
// and the scene's scripts are shown with, and the assets they name (engine assets, made blank here as the scene
// is), and, when the game first loads one, a blank placeholder of each prefab it loads by path (its windows,
// popups, context menus ...), then runs the engine stand-in's player loop
// frame after frame in real time, until Application.Quit is called or the seconds given on the command line
// have passed. The game's log (Debug.Log*) goes to the console.
//   dotnet run --project stubs/UnityPlayer -- [seconds]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // The scene: each object ("parent/name") with the scripts on it, in the order Unity wakes them (Bootstrap first).
    private static readonly string[][] Scene =
    {
        new[] { "Bootstrap", "UniWebMessageQueue", "WWWResourceLoader", "ResourcesResourceLoader", "AllResourcesResourceLoader", "Bootstrap" },
        // the camera rig, which the focus, the player's drag and the border scroll move over the park
        new[] { "Camera Rig", "CameraFocusComponent" },
        new[] { "Camera Rig/Main Camera", "UnityEngine.Camera", "CameraComponent", "UnityEngine.EventSystems.PhysicsRaycaster" },
        new[] { "DBCache", "DBCache", "DBCacheConfig" },
        new[] { "EventSystem", "UnityEngine.EventSystems.EventSystem", "UnityEngine.EventSystems.TouchInputModule", "UnityEngine.EventSystems.StandaloneInputModule" },
        new[] { "Navigator", "Navigator" },
        new[] { "PaymentModule", "Alvario.Modules.Payment.PaymentModule" },
        // the drag layer: the dragged item's cursor is drawn on its canvas
        new[] { "DragDropManager", "UnityEngine.RectTransform", "UnityEngine.Canvas", "DragDropManager" },
        new[] { "Cutscenes", "CutsceneComponent" },
        new[] { "Popups", "PopupManager" },
        new[] { "ToolTips", "ToolTipManager" },
        new[] { "Pins", "PinUIRenderManager" },
        new[] { "ParkRender", "ParkRenderComponent" },
        new[] { "AgentRender", "AgentRenderComponent" },
        // the canvases and the overlay the windows, popups, pins and effects share
        new[] { "BalanceCanvas", "UnityEngine.Canvas" },
        new[] { "ModalOverlay", "UnityEngine.UI.Image", "UnityEngine.Canvas" },
        new[] { "RootCanvasRect", "UnityEngine.RectTransform" },
        new[] { "OverlayParent", "UnityEngine.RectTransform" },
        // the sound's sources (their objects wake before the loading screen sets its music)
        new[] { "SoundConfig", "SoundConfig" },
        new[] { "SoundConfig/DefaultAudioSource", "SimpleAudioSource" },
        new[] { "SoundConfig/DefaultAudioSource", "SimpleAudioSource" },
        new[] { "SoundConfig/DefaultAudioSource", "SimpleAudioSource" },
        new[] { "SoundConfig/MusicAudioSource", "FadingAudioSource" },
        new[] { "SoundConfig/AmbientLoopAudioSource", "FadingAudioSource" },
        // the sound and music switched off in the settings mute the mixer (their volumes to -80 dB)
        new[] { "SoundConfig/SoundEnabler", "SoundEnabler" },
        new[] { "LoadingScreen", "LoadingScreen" },
        new[] { "ScreenFader", "ScreenFader" },
        new[] { "LoadingScreenTips", "LoadingScreenTips" },
        // the HUD
        new[] { "MenuButtons", "UnityEngine.Animator", "MenuButtons" },
        // its buttons (the objects its fields name), hidden with it in a friend's park (FriendVisitUi.OwnParkUi)
        new[] { "MenuButtons/ButtonContainer" },
        new[] { "MenuButtons/WarehouseButton" },
        new[] { "MenuButtons/PartsButton" },
        new[] { "MenuButtons/MenuToggleButton" },
        new[] { "BalanceWidget", "BalanceWidget" },
        new[] { "EventBalanceWidget", "EventBalanceWidget" },
        new[] { "EventButton", "EventButton" },
        new[] { "LevelBar", "LevelBar" },
        new[] { "PopularityWidget", "PopularityWidget" },
        new[] { "TaskPreviewWidget", "TaskPreviewWidget" },
        // the bookmarks of the popups waiting for the player (tasks not yet accepted ...)
        new[] { "PopupPreviewWidget", "PopupPreviewWidget" },
        new[] { "ChallengeButtons", "ChallengeButtons" },
        new[] { "SpecialOffersButton", "SpecialOffersButton" },
        // the limited bank packages the player has unlocked, each with its time left
        new[] { "PaymentPackagePreviewWidget", "PaymentPackagePreviewWidget" },
        new[] { "SettingsButton", "SettingsButton" },
        new[] { "ReturnButtonAppCloser", "ReturnButtonAppCloser" },
        // the park's input and UI
        new[] { "ParkInput", "ParkInputComponent" },
        new[] { "ContextMenus", "ContextMenuManager" },
        new[] { "PlacementButtons", "PlacementButtonProvider" },
        // the placement's price, highlighted by its animation as a price shows
        new[] { "PlacementButtons/PriceDisplay", "PriceDisplayConfig", "UnityEngine.Animation" },
        // the placement's buy limit display, in the box the provider shows or hides
        new[] { "LimitDisplayBase" },
        new[] { "LimitDisplayBase/LimitDisplay" },
        new[] { "GroundRender", "GroundRenderComponent" },
        // the park's ground, which a drag's ray cast meets (its collider: Colliders)
        new[] { "Ground" },
        new[] { "CellOverlayRender", "CellOverlayRenderComponent" },
        new[] { "EntityHighlightRender", "EntityHighlightRenderComponent" },
        new[] { "Hints", "HintsRenderer" },
        new[] { "RemoveGrounds", "RemoveGroundsUI" },
        new[] { "Effects", "EffectManager" },
        // the widgets an enclosure's need pin opens: feeding (its buckets, each dragged as the player drags it),
        // cleaning and playing
        new[] { "FeedingWidget", "UnityEngine.Animator", "FeedingWidget" },
        new[] { "FeedingWidget/ButtonFree", "FeedingBucket", "DragObject" },
        new[] { "FeedingWidget/ButtonNormal", "FeedingBucket", "DragObject" },
        new[] { "FeedingWidget/ButtonPremium", "FeedingBucket", "DragObject" },
        new[] { "EnclosureCareUI", "EnclosureCareUI" },
        new[] { "PlayWidget", "PlayWidget" },
        // the scene's other scripts
        new[] { "DialogueUI", "DialogueUI" },
        // the minigames' bars, one for each minigame type, which its object is named after
        new[] { "MinigameUIs" },
        new[] { "MinigameUIs/Balloons", "MinigameUI" },
        new[] { "MinigameUIs/HuntCrows", "MinigameUI" },
        new[] { "MinigameUIs/CatchAnimals", "MinigameUI" },
        // what the player drags in a minigame (each a DragObject): the net over the animals to catch, a balloon onto
        // a child
        new[] { "AnimalCatcher", "AnimalCatcher", "DragObject" },
        new[] { "BalloonProvider", "BalloonProvider", "DragObject" },
        new[] { "FriendVisitUi", "FriendVisitUi" },
        // the bar a friend's park shows (FriendVisitUi.FriendParkUi): the friend's bubble with its text, and the button
        // that takes the player home (FriendVisitUi.Leave)
        new[] { "FriendVisitUi/FriendParkBar" },
        new[] { "FriendVisitUi/FriendParkBar/FriendBubble" },
        new[] { "FriendVisitUi/FriendParkBar/FriendBubble/FriendText", "UnityEngine.UI.Text" },
        new[] { "FriendVisitUi/FriendParkBar/LeaveButton", "UnityEngine.UI.Button" },
        // and the friend's zoo: its title, the friend's avatar and level bar (FriendVisitUi's)
        new[] { "FriendVisitUi/FriendParkBar/ZooTitle" },
        new[] { "FriendVisitUi/FriendParkBar/AvatarView" },
        new[] { "FriendVisitUi/FriendParkBar/FriendLevelBar" },
        new[] { "PhotoShareUi", "PhotoShareUi" },
        new[] { "ScrollingTexts", "ScrollingTextManager" },
        new[] { "TextureLoader", "TextureLoader" },
        new[] { "TextProFontManager", "TextProFontManager" },
        new[] { "FontManager", "FontManager" },
        new[] { "CrossPromotion", "TextureCache", "CrossPromotionModule" },
        new[] { "MobileAppTracking", "MobileAppTrackingManager" },
        new[] { "ExtensionPoints", "ExtensionPointSpawner" },
        // the pin that offers the video ads (opens the ads window)
        new[] { "VideoAdPin", "VideoAdPinProvider" },
    };

    // The objects a scene script's array of objects holds, as the scene sets them: "Script.Field", then the objects'
    // paths. A friend's park shows its bar and hides the home park's HUD buttons (FriendVisitUi.Refresh).
    private static readonly string[][] SceneArrays =
    {
        new[] { "FriendVisitUi.FriendParkUi", "FriendVisitUi/FriendParkBar" },
        new[] { "FriendVisitUi.OwnParkUi", "MenuButtons" },
        // the HUD that the photo mode hides (PhotoShareUi.HideUi) and shows again: all but the event's button and balance,
        // which show only while an event runs (shown again, they would show without one)
        new[] { "PhotoShareUi.ToDeactivateUi", "MenuButtons", "BalanceWidget", "LevelBar", "PopularityWidget", "TaskPreviewWidget", "PopupPreviewWidget",
            "ChallengeButtons", "SpecialOffersButton", "PaymentPackagePreviewWidget", "SettingsButton" },
    };

    // The prefabs (engine assets) the scene's scripts and the park's resource pack "prefabs_park" name, each with
    // the scripts the game's code reaches on it; a child as "name@x,y,z:script": the ticket office's queue for
    // the visitors who arrive, on the lane into the park (manifest_park) below y 16, where no visitor strolls
    // (StrollBehaviour): not on 38,18, where a visitor who has paid walks on (EnterParkJob) and would take a spot of
    // his cell in passing (VisitorActionBehaviour), dequeuing the visitor waiting first. A visitor walks by its
    // animator's root motion (WalkCycle stands in for the walk clips). The UI objects a prefab's script names are
    // children of it (as the scene's are objects of the scene), and a list of a scene script's is filled with
    // the prefabs named after it ("Script.Field/<enum value>").
    private static readonly string[][] Prefabs =
    {
        new[] { "ParkRenderComponent.GameObjectBasePrefab", "GameEntityComponent" },
        new[] { "AgentRenderComponent.GameObjectBasePrefab", "AgentEntityComponent" },
        new[] { "prefabs/park/ticket_office", "queue@-1,0,-3:OrderedQueuedActionSpot" },
        new[] { "prefabs/park/visitor_woman", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/visitor_man", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/visitor_boy", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/visitor_girl", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/lion", "AutoAnimationController", "UnityEngine.Animator", "AnimalAnimatorController", "AnimalMotion", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/rabbit", "AutoAnimationController", "UnityEngine.Animator", "AnimalAnimatorController", "AnimalMotion", "NPCController", "WalkCycle" },
        // the camera that shows an entity in the UI (an avatar, an animal)
        new[] { "UIGameEntityView.CameraPrefab", "UnityEngine.Camera" },
        // a friend's avatar, its body coloured by its equipment, its name over it
        new[] { "prefabs/park/friend_visitor_female", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle", "body@0,0,0:UnityEngine.SkinnedMeshRenderer", "name@0,0,2:UnityEngine.UI.Text" },
        new[] { "prefabs/park/friend_visitor_male", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle", "body@0,0,0:UnityEngine.SkinnedMeshRenderer", "name@0,0,2:UnityEngine.UI.Text" },
        new[] { "prefabs/park/minigame_crow" },
        new[] { "prefabs/park/minigame_goat", "AutoAnimationController", "UnityEngine.Animator", "AnimalAnimatorController", "AnimalMotion", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/minigame_rabbit", "AutoAnimationController", "UnityEngine.Animator", "AnimalAnimatorController", "AnimalMotion", "NPCController", "WalkCycle" },
        // the ball the player plays with in an enclosure: the ball (turning about itself inside) and its shadow
        new[] { "prefabs/park/minigame_play", "ball@0,0,0:UnityEngine.Transform", "ball/spin@0,0,0:UnityEngine.Transform", "shadow@0,0,0:UnityEngine.Transform" },
        // the feeding bucket as it is dragged: the cursor's icon (its own image, which takes the drag over from the
        // bucket) tilts (its animator) and pours the food (its particles)
        new[] { "Prefabs/UI/DragIcons/AnimalFeed", "UnityEngine.RectTransform", "UnityEngine.CanvasGroup", "UnityEngine.UI.Image", "UnityEngine.Animator", "food@0,0,0:UnityEngine.ParticleSystem", "DragDropCursor" },
        // the balloon as it is dragged: its animator's layers sway it as it moves
        new[] { "Prefabs/UI/DragIcons/Balloon", "UnityEngine.RectTransform", "UnityEngine.CanvasGroup", "UnityEngine.UI.Image", "UnityEngine.Animator", "BalloonDragDropCursor" },
        // the staff building's employees walk as the visitors do; the visitors buy at the store's counter beside the path
        new[] { "prefabs/park/employee_zookeeper", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/employee_gardener", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/employee_garbageman", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/store_kiosk", "counter@-1,0,0:StoreActionSpot" },
        // the other buildings (blank): the staff building, the waste bin, the breeding building
        new[] { "prefabs/park/employee_building" },
        new[] { "prefabs/park/waste_bin" },
        new[] { "prefabs/park/building_breeding" },
        // a lair's spot, in front of it inside its enclosure, where the enclosure's animals go (AnimalPlayBehaviour)
        new[] { "prefabs/park/lair_grass", "spot@-1,0,-1:EnclosureObjectAnimalActionSpot" },
        new[] { "prefabs/park/lair_savanna", "spot@-1,0,-1:EnclosureObjectAnimalActionSpot" },
        // the other enclosure objects (blank, as the decorations): feeding, drinking and toy of each enclosure type
        new[] { "prefabs/park/feeding_savanna" },
        new[] { "prefabs/park/drinking_savanna" },
        new[] { "prefabs/park/toy_savanna" },
        new[] { "prefabs/park/feeding_grass" },
        new[] { "prefabs/park/drinking_grass" },
        new[] { "prefabs/park/toy_grass" },
        // an enclosure (blank, as the decorations) spawns the dirt of its care need on its cells (its visual state
        // component), each piece of dirt scrubbed away with the care cursor (its collider: Colliders)
        new[] { "DirtVisualStateComponent.SimpleDirtPrefab", "DirtComponent" },
        new[] { "DirtVisualStateComponent.HeavyDirtPrefab", "DirtComponent" },
        new[] { "prefabs/park/enclosure_savanna", "VisualGameEntityBinding", "DirtVisualStateComponent" },
        new[] { "prefabs/park/enclosure_grass", "VisualGameEntityBinding", "DirtVisualStateComponent" },
        // the decorations, the summer event's shell lamp among them (a decoration's context menu lays its overlay over
        // the object's renderers)
        new[] { "prefabs/park/shell_lamp" },
        new[] { "prefabs/park/bench" },
        new[] { "prefabs/park/birdbath" },
        new[] { "prefabs/park/bush_round" },
        new[] { "prefabs/park/fence" },
        new[] { "prefabs/park/flower_bed" },
        new[] { "prefabs/park/fountain" },
        new[] { "prefabs/park/hedge" },
        new[] { "prefabs/park/lantern" },
        new[] { "prefabs/park/statue_gold" },
        new[] { "prefabs/park/statue_lion" },
        new[] { "prefabs/park/tree_oak" },
        new[] { "prefabs/park/tree_palm" },
        // the pin of each pin type over the park, following its object (PinUIRenderManager's list of them)
        new[] { "PinUIRenderManager.Prefabs/StandardPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/WaterPlantPin", "EntityInfoComponent", "pin@0,0,0:WaterPlantPin" },
        new[] { "PinUIRenderManager.Prefabs/RedPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/AccelerationPin", "EntityInfoComponent", "pin@0,0,0:AccelerationPin" },
        new[] { "PinUIRenderManager.Prefabs/MoodPin", "EntityInfoComponent", "pin@0,0,0:MoodPin" },
        new[] { "PinUIRenderManager.Prefabs/WastePin", "EntityInfoComponent", "pin@0,0,0:CollectWastePin" },
        new[] { "PinUIRenderManager.Prefabs/GreenPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/OrangePin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/SpeechBubble", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/SpeechBubbleGreen", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/ThoughtBubble", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/NoPinBase", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/ProgressPin", "EntityInfoComponent", "pin@0,0,0:ProgressPin" },
        new[] { "PinUIRenderManager.Prefabs/RaisingPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/TimerPin", "EntityInfoComponent", "pin@0,0,0:AccelerationPin" },
        new[] { "PinUIRenderManager.Prefabs/ColletEventDecoPin", "EntityInfoComponent", "pin@0,0,0:CollectEventDecoPin" },
        // the arrows over the objects a drag points at (the hungry animals under a feeding bucket, the enclosures an
        // animal may go into): green, yellow and red
        new[] { "EntityHighlightRenderComponent.ArrowPrefab", "UnityEngine.RectTransform", "EntityHighlightArrow" },
        new[] { "EntityHighlightRenderComponent.YellowArrowPrefab", "UnityEngine.RectTransform", "EntityHighlightArrow" },
        new[] { "EntityHighlightRenderComponent.RedArrowPrefab", "UnityEngine.RectTransform", "EntityHighlightArrow" },
        // the move arrows over an object being placed (a button and its image, whose sprite the arrow's colour sets)
        new[] { "CellOverlayRenderComponent.ArrowPrefab", "UnityEngine.UI.Image", "UnityEngine.UI.Button" },
        new[] { "prefabs/park/advisor", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        // a scrolling text over the park (ScrollingTextManager's), with its icon
        new[] { "ScrollingTextManager.TextPrefab", "UnityEngine.UI.Text", "ScrollingTextBehavior" },
        // the effects the game's pool takes (the resource pack "prefabs_effects" of manifest_all): a sprite that
        // flies to the HUD with its amount, or particles
        new[] { "Prefabs/Effects/DroppedResourceEffect", "UnityEngine.RectTransform", "RandomMoveTo", "image@0,0,0:UnityEngine.UI.Image", "amount@0,0,0:UnityEngine.UI.Text" },
        new[] { "Prefabs/Effects/XPSparcleEffect", "UnityEngine.RectTransform", "RandomMoveTo", "image@0,0,0:UnityEngine.UI.Image", "amount@0,0,0:UnityEngine.UI.Text" },
        new[] { "Prefabs/Effects/FriendPointCollectEffect", "UnityEngine.RectTransform", "RandomMoveTo", "image@0,0,0:UnityEngine.UI.Image", "amount@0,0,0:UnityEngine.UI.Text" },
        new[] { "Prefabs/Effects/BalloonDroppedEffect", "UnityEngine.RectTransform", "RandomMoveTo", "image@0,0,0:UnityEngine.UI.Image", "amount@0,0,0:UnityEngine.UI.Text" },
        new[] { "Prefabs/Effects/XPSparcleEffect_Explosion", "UnityEngine.ParticleSystem", "ParticleSystemAutoDestroy" },
        new[] { "Prefabs/Effects/XPSparcleEffect_Explosion_Small", "UnityEngine.ParticleSystem", "ParticleSystemAutoDestroy" },
        new[] { "Prefabs/Effects/CleanDust", "UnityEngine.ParticleSystem", "ParticleSystemAutoDestroy" },
        new[] { "Prefabs/Effects/DustBurst", "UnityEngine.ParticleSystem", "ParticleSystemAutoDestroy" },
        new[] { "Prefabs/Effects/RepairSmoke", "UnityEngine.ParticleSystem", "ParticleSystemAutoDestroy" },
        new[] { "Prefabs/Effects/WaterDrop", "UnityEngine.ParticleSystem", "ParticleSystemAutoDestroy" },
        // the hand that shows how to drag a feeding bucket (an animation)
        new[] { "Prefabs/Effects/TutorialHandDragLeft", "UnityEngine.RectTransform", "AnimationEffectAutoDestroy" },
        // assets the scene's scripts name: blank ones
        new[] { "SoundConfig.MasterMixer", "UnityEngine.Audio.AudioMixer" },
        new[] { "FontManager.Fonts.PrimaryFont", "UnityEngine.Font" },
        new[] { "FontManager.Fonts.SecondaryFont", "UnityEngine.Font" },
        new[] { "TextProFontManager.Fonts.PrimaryFont", "TMPro.TMP_FontAsset" },
        new[] { "TextProFontManager.Fonts.SecondaryFont", "TMPro.TMP_FontAsset" },
        // the point of a park area to buy, over its middle (ExtensionPointSpawner makes one for each area not unlocked)
        new[] { "ExtensionPointSpawner.ExtensionPointPrefab", "ExtensionPoint" },
    };

    // The objects the game's ray casts look for (Physics.Raycast, on the layers each cast's mask names): the prefab (or
    // the scene object), its layer and, unless the game adds the collider itself as it shows the object (the
    // minigames' animals and children), a box collider of its size (centre, size; an object stands on its cell's
    // corner, ToWorldPos).
    private static readonly string[][] Colliders =
    {
        // the park's ground (its extensions), where a drag's cast finds its cell (DragDropDragMode)
        new[] { "Ground", "Ground", "48,-0.5,40", "96,1,80" },
        // the point of a park area to buy, which a click on the park finds (ParkInputComponent: IClickableSceneObject)
        new[] { "ExtensionPointSpawner.ExtensionPointPrefab", "Default", "0,0.5,0", "2,1,2" },
        // the park's objects a click finds (their GameEntityComponent), each over its cells: an enclosure over its
        // footprint just above the ground, the objects of 2x2 cells, and every other park prefab that does not walk
        // (no Animator: buildings, enclosure objects, decorations, the minigame's crows) over its cell; those that
        // walk as the animals: the employees, the advisor (its menu: system log, FAQ, quests, calendar) and a friend's
        // figure in the park (its menu: visit, messages)
        new[] { "prefabs/park/enclosure_savanna", "Default", "3,0.05,2", "6,0.1,4" },
        new[] { "prefabs/park/enclosure_grass", "Default", "3,0.05,2", "6,0.1,4" },
        new[] { "prefabs/park/employee_building", "Default", "1,0.5,1", "2,1,2" },
        new[] { "prefabs/park/fountain", "Default", "1,0.5,1", "2,1,2" },
        new[] { "prefabs/park/", "Default", "0.5,0.5,0.5", "1,1,1" },
        new[] { "prefabs/park/employee_zookeeper", "Default", "0,0.5,0", "1,1,1" },
        new[] { "prefabs/park/employee_gardener", "Default", "0,0.5,0", "1,1,1" },
        new[] { "prefabs/park/employee_garbageman", "Default", "0,0.5,0", "1,1,1" },
        new[] { "prefabs/park/advisor", "Default", "0,0.5,0", "1,1,1" },
        new[] { "prefabs/park/friend_visitor_female", "Default", "0,0.5,0", "1,1,1" },
        new[] { "prefabs/park/friend_visitor_male", "Default", "0,0.5,0", "1,1,1" },
        // the animals a feeding bucket is dragged over
        new[] { "prefabs/park/lion", "Animals", "0,0.5,0", "1,1,1" },
        new[] { "prefabs/park/rabbit", "Animals", "0,0.5,0", "1,1,1" },
        // the feeding troughs a trough's bucket is dragged over
        new[] { "prefabs/park/feeding_savanna", "Troughs", "0,0.5,0", "1,1,1" },
        new[] { "prefabs/park/feeding_grass", "Troughs", "0,0.5,0", "1,1,1" },
        // the minigame's animals the net is dragged over
        new[] { "prefabs/park/minigame_goat", "MiniGames" },
        new[] { "prefabs/park/minigame_rabbit", "MiniGames" },
        // an enclosure's dirt, flat on the ground
        new[] { "DirtVisualStateComponent.SimpleDirtPrefab", "EnclosureDirt", "0,0.05,0", "1,0.1,1" },
        new[] { "DirtVisualStateComponent.HeavyDirtPrefab", "EnclosureDirt", "0,0.05,0", "1,0.1,1" },
    };

    // The folders of the prefabs the game loads by path, each named after the script it carries (a window, popup,
    // context menu, tooltip, drag icon, fading text; cutscenes are named in data), with the script a name that names
    // none of the game's gets there. Their placeholders are made when first asked for, by one rule (MakePlaceholder).
    // (Effects are not: the game takes them from its pool, the resource pack "prefabs_effects" of the Prefabs above,
    // and looks one up by path only to know it is there.)
    private static readonly string[][] Folders =
    {
        new[] { "Prefabs/UI/Windows/" },
        new[] { "Prefabs/UI/Notifications/" },
        new[] { "Prefabs/UI/ContextMenus/" },
        new[] { "Prefabs/UI/ToolTips/", "ToolTipView" },
        new[] { "Prefabs/UI/DragIcons/", "DragDropCursor" },
        new[] { "Prefabs/UI/FadingText/", "FadingText" },
        new[] { "Prefabs/Cutscenes/", "CinemaDirector.Cutscene" },
    };

    // The lists the game fills inside its placeholders and scene objects: the list's field ("Script.Field", a
    // ListConfig or SwipeListConfig), the script of its item view and, for a swipe list, the items on a page. The
    // list's item prefab (its Prefab) carries that script, its fields filled as a placeholder's (MakeList).
    private static readonly string[][] Lists =
    {
        // every context menu's buttons (ContextMenuBase's list, filled from its entity's button providers)
        new[] { "ContextMenuBase.ListConfig", "ContextMenuButton" },
        new[] { "EmployeesWindow.EmployeeSlotConfig", "EmployeeSlotViewModel", "4" },
        new[] { "ChooseEmployeeNotification.EmployeeTemplateList", "EmployeeTeamTemplateViewModel", "3" },
        new[] { "ChooseContractNotification.ContractButtonList", "HireEmployeeButtonViewModel" },
        new[] { "BoosterGameWindow.ItemList", "BoosterItemViewModel" },
        new[] { "BoosterGameWindow.OverviewList", "BoosterItemViewModel" },
        new[] { "FriendsWindow.SwipeListConfig", "FriendViewModel", "6" },
        new[] { "FriendGiftsReceivedNotification.GiftListConfig", "FriendGiftViewModel", "3" },
        new[] { "FriendInviteNotification.SwipeListConfig", "FriendSuggestionViewModel", "3" },
        new[] { "WarehouseWindow.ListConfig", "WarehouseProductViewModel", "8" },
        new[] { "ShopWindow.ItemListConfig", "ShopItemViewModel", "8" },
        // the shop's main categories, buttons, and a main category's sub-categories, toggles in the window's group,
        // each view's button or toggle (its object's) calling its OnClick as its prefab's persistent call (ControlCall)
        new[] { "ShopWindow.CategoryListConfig", "ShopCategoryViewModel", "4", "UnityEngine.UI.Button", "OnClick" },
        new[] { "ShopWindow.CategoryTabsList", "ShopCategoryViewModel", "", "UnityEngine.UI.Toggle", "OnClick" },
        new[] { "PopupPreviewWidget.Config", "PopupPreviewViewModel" },
        new[] { "DecoEventWindow.RewardListConfig", "EventRewardViewModel", "4" },
        new[] { "TaskWindow.TaskListConfig", "TaskViewModel", "4" },
        new[] { "AvatarWindow.EquipmentList", "EquipmentGroupViewModel", "4" },
        new[] { "AvatarWindow.ColorList", "EquipmentViewModel", "6" },
        new[] { "FavoriteAnimalSelection.SwipeListConfig", "AvatarViewModel", "6" },
        new[] { "BreedingSlotsWindow.SlotListConfig", "BreedingSlotViewModel", "4" },
        new[] { "BreedingWindow.MaleListConfig", "AnimalBreedingSelectionViewModel", "4" },
        new[] { "BreedingWindow.FemaleListConfig", "AnimalBreedingSelectionViewModel", "4" },
        // the parts window's parts (its rarity filters are its prefab's data), the bank's packages and the premium
        // packages with their rewards, the event shop's items with theirs, the shop's boosters, the rewards of the
        // login reward and the reward calendar's days, a booster's boosted items
        new[] { "ProductPartsWindow.PartsList", "UserPartViewModel", "8" },
        new[] { "PremiumShopWindow.PaymentItemSwipeList", "PaymentItemViewModel", "3" },
        new[] { "PaymentItemViewModel.ActionListConfig", "ActionViewModel" },
        new[] { "PaymentPackageViewModel.RewardsList", "ActionViewModel", "3" },
        new[] { "PaymentPackagePreviewWidget.PackageList", "PaymentPackageViewModel" },
        new[] { "EventShopWindow.EventShopItemSwipeList", "EventShopItemViewModel", "3" },
        new[] { "EventShopItemViewModel.ActionListConfig", "ActionViewModel" },
        new[] { "BoosterWindow.BoosterList", "BoosterViewModel" },
        new[] { "LoginRewardNotification.ActionSwipeConfig", "ActionViewModel", "4" },
        new[] { "LoginRewardNotification.ActionListConfig", "ActionViewModel" },
        new[] { "RewardCalendarNotification.RewardList", "RewardCalendarActionViewModel" },
        new[] { "BoostedItemsNotification.SwipeConfig", "ProductViewModel", "4" },
        new[] { "BoostedItemsNotification.ListConfig", "ProductViewModel" },
        // the special offers (one a page), each with its rewards; a single offer shows in the popup's own view
        new[] { "SpecialOffersNotification.OffersList", "SpecialOfferViewModel", "1" },
        new[] { "SpecialOfferViewModel.RewardsList", "ActionViewModel", "4" },
        new[] { "ZooLevelWindow.ZooLevelList", "ZooLevelViewModel" },
        // a level up's friend gifts (a gift chosen by its view's OnClick), its unlocks and rewards (a swipe list when
        // more than a page); the upgrades' plans and their prices
        new[] { "ChooseFriendGiftNotification.SelectionListConfig", "FriendGiftViewModel" },
        new[] { "LevelUpNotification.UnlockedConfig", "LevelUpItemViewModel", "4" },
        new[] { "LevelUpNotification.UnlockedListConfig", "LevelUpItemViewModel" },
        new[] { "LevelUpNotification.ActionSwipeConfig", "ActionViewModel", "4" },
        new[] { "LevelUpNotification.ActionListConfig", "ActionViewModel" },
        new[] { "UpgradeWindow.SwipeListConfig", "UpgradeViewModel", "3" },
        new[] { "StartUpgradeNotification.ListConfig", "ProductQuantity" },
        new[] { "UpgradeToolTip.ListConfig", "PriceDisplayConfig" },
        // a task's conditions and rewards, the task preview's conditions (a tap opens what meets it), the challenges'
        // buttons and rewards; the tips: the tip window's categories (a category's tips in the window's list), a tip's
        // steps (an image tip's a page each, a text tip's texts), the tip popups' and the loading screen's
        new[] { "TaskViewModel.ConditionConfig", "ConditionViewModel", "3" },
        new[] { "TaskViewModel.ActionConfig", "ActionViewModel" },
        new[] { "TaskPreviewWidget.ConditionList", "TaskPreviewConditionViewModel" },
        new[] { "ChallengeButtons.ButtonList", "ChallengeButton" },
        new[] { "ChallengeViewModel.FeaturedActionsConfig", "ActionViewModel" },
        new[] { "TipWindow.TipCategories", "TipCategoryViewModel", "8" },
        new[] { "TipWindow.Tips", "TipSelectionViewModel" },
        new[] { "TipCategoryViewModel.Tips", "TipSelectionViewModel" },
        new[] { "TipWindow.ImageTipConfig", "TipViewModel", "1" },
        new[] { "TipWindow.TextTipConfig", "UnityEngine.UI.Text" },
        new[] { "TipNotification.SwipeListConfig", "TipViewModel", "1" },
        new[] { "TipPopUp.SwipeListConfig", "TipViewModel", "1" },
        new[] { "LoadingScreenTips.ListConfig", "LoadingTipViewModel", "1" },
        // the achievements (each with its levels), an achievement's tooltip's and unlocked popup's rewards
        new[] { "AchievementWindow.SwipeListConfig", "UserAchievementViewModel", "4" },
        new[] { "UserAchievementViewModel.AchievementLevelsList", "AchievementTrophyViewModel" },
        new[] { "AchievementToolTipItemViewModel.ActionConfig", "ActionViewModel" },
        new[] { "AchievementUnlockedNotification.ActionList", "ActionViewModel" },
        // a friend's messages, the systemlog's entries
        new[] { "FriendMessages.MessagesList", "FriendMessageViewModel" },
        new[] { "SystemlogWindow.ListConfig", "SystemlogEntry", "6" },
        // prices and rewards shown, the shop's crumbs, a store's types, the enclosure window's pages, the enclosures to
        // breed in, the expired employees, a visitor's desires, the rating's stars
        new[] { "ShopBaseViewModel.PriceListConfig", "PriceDisplayConfig" },
        new[] { "StandardNotification.PriceList", "PriceDisplayConfig" },
        new[] { "MinigameFinishedNotification.PriceList", "PriceDisplayConfig" },
        new[] { "PaymentSuccessfulNotification.PagedListConfig", "ActionViewModel" },
        new[] { "ReceivedSupportRewardNotification.PagedListConfig", "ActionViewModel" },
        new[] { "ShopCrumbs.ListConfig", "ShopCrumbViewModel" },
        new[] { "StoreContextMenu.Categories", "StoreTypeViewModel" },
        new[] { "EnclosureWindowAnimalsPage.AnimalSwipeList", "AnimalProductViewModel", "4" },
        new[] { "EnclosureWindowObjectsPage.DecoSwipeList", "EnclosureDecoProductViewModel", "4" },
        new[] { "EnclosureWindowObjectsPage.EnclosureObjectList", "EnclosureObjectCollectionViewModel" },
        new[] { "BreedingEnclosureSelectionWindow.EnclosureListConfig", "EnclosureBreedingSelectionViewModel", "4" },
        new[] { "EmployeeExpiredWindow.EmployeeList", "EmployeeTeamViewModel", "3" },
        new[] { "VisitorInfoNotification.VisitorDesireList", "VisitorDesireViewModel", "4" },
        new[] { "RatingNotification.RatingStarListConfig", "RatingStarViewModel" },
    };

    // Data of the placeholders' prefabs, elements of a list field ("Script.Field") of a serializable class: its enum
    // field's value, then its enum array's; of an array of a script: a child named after its enum field's value, with
    // the script (and its toggle, on). ShopWindow.MainCategories, the shop window prefab's main categories (its
    // four buttons) in ShopCategory's order, each with the sub-categories its items are found under (the window shows an
    // item under a sub-category if the item has both): an enclosure type's category (ShopCategoryUtil) an animal's and an
    // enclosure's, a building type's and the paths' (after Shop and Feature in ShopCategory) a building's, a decoration
    // sub type's a decoration's (Init adds the running decoration event's category). Further down, the value fields of
    // the Prefabs table's scripts.
    private static readonly string[][] PrefabData =
    {
        new[] { "ShopWindow.MainCategories", "Animal", "Grass", "Steppe", "Forest", "Mountain", "Savanna", "Jungle" },
        new[] { "ShopWindow.MainCategories", "Enclosure", "Grass", "Steppe", "Forest", "Mountain", "Savanna", "Jungle" },
        new[] { "ShopWindow.MainCategories", "Building", "Shop", "Feature", "Path", "Wastebin" },
        new[] { "ShopWindow.MainCategories", "Decoration", "Flower", "Bush", "Tree", "Border", "Special", "Toilet" },
        // the parts window's rarity filters, each a toggle of its own (on: the window opens showing every rarity)
        new[] { "ProductPartsWindow.RarityFilters", "common" },
        new[] { "ProductPartsWindow.RarityFilters", "rare" },
        new[] { "ProductPartsWindow.RarityFilters", "epic" },
        new[] { "ProductPartsWindow.RarityFilters", "legendary" },
        // a prefab's ("prefabs/...") script's value field ("Script.Field"), its value: the park's animals' bodies on
        // their enclosure's stage (AnimalMotion) fit their models, which fill less than a cell (the script's defaults,
        // 1 and 1.5 as it moves, leave no cell of an enclosure holding animals clear for a new one); a rabbit's stands
        // off the fence within its cell (the stage's positions lie a quarter cell in)
        new[] { "prefabs/park/lion", "AnimalMotion.InnerRadius", "0.4" },
        new[] { "prefabs/park/lion", "AnimalMotion.OuterRadius", "0.6" },
        new[] { "prefabs/park/rabbit", "AnimalMotion.InnerRadius", "0.2" },
        new[] { "prefabs/park/rabbit", "AnimalMotion.OuterRadius", "0.3" },
    };

    // The controls (AmountPager, InputField, Slider, Toggle) of the placeholders that their script names and has the
    // handler of, wired as their prefabs are: the control's field ("Script.Field"), the script's text field that is
    // a pager's label (in place of the pager's blank one) or an input's text component (the typed text shows there),
    // the script's method the control's change calls (ControlCall, the prefab's persistent call; a slider's with its
    // value) and, where the script's code shows it, the value the control stands at in its prefab.
    private static readonly string[][] Controls =
    {
        new[] { "BankWindow.AmountPager", "DiamondValue", "OnDiamondValueChanged" },
        new[] { "BuyItemNotification.AmountPager", "", "RefreshTotalBuyPrice" },
        new[] { "SellProductNotification.AmountPager", "", "RefreshTotalSellPrice" },
        new[] { "ChangeUserNameNotification.Input", "InputLabel", "OnInputChanged" },
        new[] { "SettingsWindow.SoundSlider", "", "OnSoundVolumeChanged" },
        new[] { "SettingsWindow.MusicSlider", "", "OnMusicVolumeChanged" },
        new[] { "NotificationsWindow.ToggleNotificationsBuildingFinished", "", "OnNotificationsValuesChanged" },
        new[] { "NotificationsWindow.ToggleNotificationsBreedingComplete", "", "OnNotificationsValuesChanged" },
        new[] { "NotificationsWindow.ToggleNotificationsTaskExpired", "", "OnNotificationsValuesChanged" },
        new[] { "NotificationsWindow.ToggleNotificationsUpgradeFinished", "", "OnNotificationsValuesChanged" },
        // AvatarWindow.Init turns the hair toggle on right after hiding the colour picker that its change shows, and
        // the gender toggle on for a male avatar (its change turns the gender): both stand on in the prefab
        new[] { "AvatarWindow.GenderToggle", "", "OnGenderToggleValueChange", "on" },
        new[] { "AvatarWindow.HairToggle", "", "SelectHairColor", "on" },
        // the warehouse's search (typing filters the list; its clear button empties it), the popups' pagers whose
        // script refreshes its price with their change (the others' scripts read theirs when they need it), the
        // task views' follow checkbox, the tip categories' toggle (its change shows or hides the category's tips, as
        // TipWindow turns the one shown off), the placement zoom slider (its range AutoZoomStrength's: Disabled to
        // Full), the parts window's rarity filters (each one's toggle)
        new[] { "WarehouseWindow.SearchInput", "", "OnSearchTextChanged" },
        new[] { "WarehouseWindow.ClearSearchTextButton", "", "ClearSearchFilter" },
        new[] { "MillCraftableNotification.AmountPager", "", "RefreshPrice" },
        new[] { "SellAnimalNotification.AmountPagerSell", "", "RefreshTotalPrices" },
        new[] { "SellAnimalNotification.AmountPagerFree", "", "RefreshTotalPrices" },
        new[] { "TaskViewModel.CheckboxFollow", "", "OnToggleFollow" },
        new[] { "TipCategoryViewModel.ButtonToggle", "", "OnClick" },
        new[] { "SettingsWindow.PlacementZoomSlider", "", "OnZoomStrenghtChanged", "0-3" },
        new[] { "ProductPartsWindow.RarityFilters", "", "RefreshRarityFilter" },
    };

    // The component types of the game, the engine and the plug-ins.
    private static Type[] _components;

    // The folders whose placeholders are stored inactive: the code shows them (SetActive) once it has handed them
    // their data (a window's Init needs its action); the others wake as they are instantiated (a popup's Awake
    // makes the list its buttons are added to, before it is shown).
    private static readonly string[] StoredInactive = { "Prefabs/UI/Windows/", "Prefabs/UI/ToolTips/" };

    // How deep the game's view scripts inside a placeholder get their object fields filled.
    private const int PlaceholderDepth = 4;

    // The parts of a placeholder's prefab that no field of its script names: its path, and the script of a child
    // (named after it) the prefab holds, filled as the script's fields are: the tabs (WindowMenuButtons) of the
    // info, settings, credits and notifications windows; or the object a field names and a component it carries.
    private static readonly string[][] PlaceholderParts =
    {
        // the star popup of a friend's minigame holds the friends-helped bar and its claim button (a claim tells the
        // popup OnBoosterClaimed, which closes it; the booster game, once closed, shows the popup again)
        new[] { "Prefabs/UI/Notifications/MinigameFinishedNotification", "FriendBoosterViewModel" },
        new[] { "Prefabs/UI/Windows/InfoWindow", "WindowMenuButtons" },
        new[] { "Prefabs/UI/Windows/SettingsWindow", "WindowMenuButtons" },
        new[] { "Prefabs/UI/Windows/CreditsWindow", "WindowMenuButtons" },
        new[] { "Prefabs/UI/Windows/NotificationsWindow", "WindowMenuButtons" },
        // the warehouse's filter menu is animated (WarehouseWindow.Init plays its collapsed state)
        new[] { "Prefabs/UI/Windows/WarehouseWindow", "FilterMenu", "UnityEngine.Animator" },
        // the controls only the prefab holds (ControlPart): the warehouse's filter menu's category toggles (the shop's
        // main categories), the parts window's category filters (All and the main categories), the enclosure
        // window's page tabs (toggles in one group, the first on), the sound and music switches (on, as the
        // player's settings start), the avatar window's equipment tabs (a group of the clothes' types; hair and skin
        // have their own toggle and button), its skin button and its colour picker's confirm and cancel
        new[] { "Prefabs/UI/Windows/WarehouseWindow", "FilterMenu/Animal", "UnityEngine.UI.Toggle", "UpdateFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/WarehouseWindow", "FilterMenu/Enclosure", "UnityEngine.UI.Toggle", "UpdateFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/WarehouseWindow", "FilterMenu/Building", "UnityEngine.UI.Toggle", "UpdateFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/WarehouseWindow", "FilterMenu/Decoration", "UnityEngine.UI.Toggle", "UpdateFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/ProductPartsWindow", "CategoryFilters/All", "UnityEngine.UI.Button", "SetCategoryFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/ProductPartsWindow", "CategoryFilters/Animal", "UnityEngine.UI.Button", "SetCategoryFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/ProductPartsWindow", "CategoryFilters/Enclosure", "UnityEngine.UI.Button", "SetCategoryFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/ProductPartsWindow", "CategoryFilters/Building", "UnityEngine.UI.Button", "SetCategoryFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/ProductPartsWindow", "CategoryFilters/Decoration", "UnityEngine.UI.Button", "SetCategoryFilter", "CategoryFilter" },
        new[] { "Prefabs/UI/Windows/EnclosureWindow", "PageTabs", "UnityEngine.UI.ToggleGroup" },
        new[] { "Prefabs/UI/Windows/EnclosureWindow", "PageTabs/PageOneToggle", "UnityEngine.UI.Toggle", "ShowPageOne", "", "on" },
        new[] { "Prefabs/UI/Windows/EnclosureWindow", "PageTabs/PageTwoToggle", "UnityEngine.UI.Toggle", "ShowPageTwo" },
        new[] { "Prefabs/UI/Windows/SettingsWindow", "SoundToggle", "UnityEngine.UI.Toggle", "OnSoundToggleChanged", "", "on" },
        new[] { "Prefabs/UI/Windows/SettingsWindow", "MusicToggle", "UnityEngine.UI.Toggle", "OnMusicToggleChanged", "", "on" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "EquipmentTabs", "UnityEngine.UI.ToggleGroup" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "EquipmentTabs/Headdress", "UnityEngine.UI.Toggle", "FilterEquipment", "EquipmentFilter" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "EquipmentTabs/UpperClothes", "UnityEngine.UI.Toggle", "FilterEquipment", "EquipmentFilter" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "EquipmentTabs/LowerClothes", "UnityEngine.UI.Toggle", "FilterEquipment", "EquipmentFilter" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "EquipmentTabs/Shoes", "UnityEngine.UI.Toggle", "FilterEquipment", "EquipmentFilter" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "SkinButton", "UnityEngine.UI.Button", "SelectSkinColor" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "ColorPicker/ConfirmButton", "UnityEngine.UI.Button", "ConfirmColorSelection" },
        new[] { "Prefabs/UI/Windows/AvatarWindow", "ColorPicker/CancelButton", "UnityEngine.UI.Button", "CancelColorSelection" },
    };

    public static int Main(string[] args)
    {
        double seconds = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : double.MaxValue;
        if (!LoadScene())
        {
            return 1;
        }
        RunRealTime(elapsed => PlayerLoop.QuitRequested || elapsed >= seconds);
        Console.WriteLine(PlayerLoop.QuitRequested ? "Application.Quit called" : "Ran for " + args[0] + " s");
        PlayerLoop.Shutdown();
        return 0;
    }

    /// <summary>Runs frames in real time (a frame lasts PlayerLoop.FrameDeltaTime) until stop, given the seconds
    /// run so far, holds.</summary>
    public static void RunRealTime(Func<double, bool> stop)
    {
        Stopwatch clock = Stopwatch.StartNew();
        int first = Time.frameCount;
        while (!stop(clock.Elapsed.TotalSeconds))
        {
            PlayerLoop.Step();
            double ahead = PlayerLoop.FrameDeltaTime * (Time.frameCount - first) - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
    }

    /// <summary>Sets the script's public object fields left empty: each to the object objectFor gives for it, or
    /// to that object's component of the field's type (an animation with a blank clip). A field hidden from the
    /// inspector is left empty (no scene or prefab sets it: the code does, as a drag cursor's manager).</summary>
    private static void SetObjectFields(Component script, Func<FieldInfo, GameObject> objectFor)
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.GetValue(script) == null && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))
                && !f.IsDefined(typeof(HideInInspector), false)))
        {
            GameObject holder = objectFor(field);
            field.SetValue(script, field.FieldType == typeof(GameObject) ? holder
                : holder.GetComponent(field.FieldType) ?? (field.FieldType.IsAbstract ? null : holder.AddComponent(field.FieldType)));
            // a legacy animation plays its clip: a blank one (art)
            Animation animation = field.GetValue(script) as Animation;
            if (animation != null && animation.clip == null)
            {
                animation.clip = new AnimationClip { name = field.Name };
            }
        }
    }

    /// <summary>The placeholder of a prefab path of the Folders, or null: an object named after the path with the
    /// script its name (or else its folder) names; a UI one has a RectTransform and a CanvasGroup; a window or a
    /// tooltip is stored inactive (StoredInactive). Its object fields are filled (FillFields), its PlaceholderParts added;
    /// its Animator (a popup's) has a blank controller whose close clip, played when IsOpen turns false, ends by
    /// calling OnClosed.</summary>
    private static GameObject MakePlaceholder(string path, Func<string, Type> named, Func<string, Type> script)
    {
        string[] folder = Folders.FirstOrDefault(f => path.StartsWith(f[0], StringComparison.Ordinal));
        if (folder == null)
        {
            return null;
        }
        string name = path.Substring(folder[0].Length);
        Type type = script(name) ?? (folder.Length > 1 ? named(folder[1]) : null);
        GameObject root = SceneLoading.CreatePrefab(name);
        if (path.StartsWith("Prefabs/UI/", StringComparison.Ordinal))
        {
            root.AddComponent<RectTransform>();
            root.AddComponent<CanvasGroup>();
        }
        root.SetActive(!StoredInactive.Contains(folder[0]));
        if (type != null)
        {
            FillFields(root.AddComponent(type), 1);
            WireControls(root.GetComponent(type));
        }
        foreach (string[] part in PlaceholderParts.Where(p => p[0] == path))
        {
            if (part.Length > 3)
            {
                ControlPart(root.GetComponent(type), part, named);
                continue;
            }
            if (part.Length > 2)
            {
                Child(root.transform, part[1]).gameObject.AddComponent(named(part[2]));
                continue;
            }
            GameObject child = SceneLoading.CreatePrefab(part[1]);
            child.AddComponent<RectTransform>();
            child.transform.SetParent(root.transform, false);
            FillFields(child.AddComponent(script(part[1])), 2);
        }
        Animator animator = root.GetComponent<Animator>();
        if (animator != null)
        {
            AnimationClip close = new AnimationClip { name = "Close" };
            close.AddEvent(new AnimationEvent { functionName = "OnClosed", time = close.length });
            animator.runtimeAnimatorController = new RuntimeAnimatorController { name = name };
            animator.runtimeAnimatorController.AddTransition("IsOpen", false, close);
        }
        return root;
    }

    /// <summary>The object at the path below the transform (the transform itself for an empty path), each step
    /// found or else made (a UI object of the prefab).</summary>
    private static Transform Child(Transform from, string path)
    {
        foreach (string step in path.Split('/').Where(p => p.Length > 0))
        {
            Transform found = from.Find(step);
            if (found == null)
            {
                GameObject made = SceneLoading.CreatePrefab(step);
                made.AddComponent<RectTransform>();
                made.transform.SetParent(from, false);
                found = made.transform;
            }
            from = found;
        }
        return from;
    }

    /// <summary>A control of the PlaceholderParts table, as the prefab holds it: the object at its path (the script's
    /// field's, if the path ends in a field's name, moved there) with the control (a button or toggle has its label);
    /// a toggle stands on if the row says so and is in the ToggleGroup its parent has; the script the row names
    /// (CategoryFilter, EquipmentFilter) is on the object, its enum field the object's name; a ControlCall calls the
    /// window script's method with that script, or else with the control's value.</summary>
    private static void ControlPart(Component script, string[] part, Func<string, Type> named)
    {
        string name = part[1].Split('/').Last();
        Transform parent = Child(script.transform, part[1].Substring(0, part[1].Length - name.Length).TrimEnd('/'));
        FieldInfo field = script.GetType().GetField(name);
        Transform control = field != null ? ((Component)field.GetValue(script)).transform : Child(parent, name);
        control.SetParent(parent, false);
        Type type = named(part[2]);
        Component added = control.GetComponent(type);
        if (added == null)
        {
            added = control.gameObject.AddComponent(type);
            GameObject label = SceneLoading.CreatePrefab("Text");
            label.AddComponent<UnityEngine.UI.Text>();
            label.transform.SetParent(control, false);
        }
        UnityEngine.UI.Toggle toggle = added as UnityEngine.UI.Toggle;
        if (toggle != null)
        {
            toggle.isOn = part.Length > 5 && part[5] == "on";
            toggle.group = parent.GetComponent<UnityEngine.UI.ToggleGroup>();
        }
        Component argument = null;
        if (part.Length > 4 && part[4].Length > 0)
        {
            argument = control.gameObject.AddComponent(named(part[4]));
            FieldInfo kind = argument.GetType().GetFields().First(f => f.FieldType.IsEnum);
            kind.SetValue(argument, Enum.Parse(kind.FieldType, name));
        }
        ControlCall.Add(control.gameObject, script, part[3], argument);
    }

    /// <summary>Wires the script's controls the Controls table names: a pager's label is the script's text field (in
    /// place of the blank one), an input's text component is the script's text field (its child), a toggle stands
    /// on as its prefab has it, and a ControlCall on the control calls the script's method when its value changes.</summary>
    private static void WireControls(Component script)
    {
        foreach (string[] entry in Controls.Where(p => p[0].StartsWith(script.GetType().Name + ".", StringComparison.Ordinal)))
        {
            object field = script.GetType().GetField(entry[0].Split('.')[1]).GetValue(script);
            // an array of the script's (the parts window's rarity filters): each one's toggle calls the method
            if (field is Array)
            {
                foreach (Component each in (Array)field)
                {
                    ControlCall.Add(each.gameObject, script, entry[2]);
                }
                continue;
            }
            Component control = (Component)field;
            FieldInfo label = entry[1].Length > 0 ? script.GetType().GetField(entry[1]) : null;
            GalsaNia.Scripts.Components.AmountPager pager = control as GalsaNia.Scripts.Components.AmountPager;
            if (label != null && pager != null)
            {
                UnityEngine.Object.DestroyImmediate(((Component)label.GetValue(script)).gameObject);
                label.SetValue(script, pager.AmountLabel);
            }
            else if (label != null)
            {
                UnityEngine.UI.Text text = (UnityEngine.UI.Text)label.GetValue(script);
                text.transform.SetParent(control.transform, false);
                ((UnityEngine.UI.InputField)control).textComponent = text;
            }
            UnityEngine.UI.Slider slider = control as UnityEngine.UI.Slider;
            if (entry.Length > 3 && slider != null)
            {
                // a slider's range "min-max", in whole numbers
                slider.minValue = float.Parse(entry[3].Split('-')[0], System.Globalization.CultureInfo.InvariantCulture);
                slider.maxValue = float.Parse(entry[3].Split('-')[1], System.Globalization.CultureInfo.InvariantCulture);
                slider.wholeNumbers = true;
            }
            else if (entry.Length > 3)
            {
                ((UnityEngine.UI.Toggle)control).isOn = entry[3] == "on";
            }
            ControlCall.Add(control.gameObject, script, entry[2]);
        }
    }

    /// <summary>A placeholder script's fields as Unity deserializes a blank prefab's: its value fields as the scene's
    /// (SetValueFields: lists and arrays empty, blank objects of serializable classes); each
    /// public object field left empty is, unless the script's object (or for a game script, one above it) has its
    /// component, a child named after the field with the field's component (of an abstract type, the nearest
    /// concrete one; a button (camera) prefab's object has a Button (Camera); a button or toggle has its label, a Text child, as
    /// Unity's own have); a "...Prefab" field's object is an asset of its own,
    /// not a child. The game's scripts so placed are filled the same way, down to PlaceholderDepth; a list the Lists
    /// table names is made by MakeList; the labels are then put where the code shows or hides them (PlaceLabels).</summary>
    private static void FillFields(Component script, int depth)
    {
        Assembly game = script.GetType().Assembly;
        SetValueFields(script, script);
        SetObjectFields(script, field =>
        {
            Type type = field.FieldType;
            bool transform = typeof(Transform).IsAssignableFrom(type) || type == typeof(GameObject);
            Component found = transform ? null : script.GetComponent(type) ?? (type.Assembly == game ? script.gameObject.GetComponentsInParent(type, true).FirstOrDefault() : null);
            if (found != null)
            {
                return found.gameObject;
            }
            GameObject child = SceneLoading.CreatePrefab(field.Name);
            child.AddComponent<RectTransform>();
            if (!field.Name.EndsWith("Prefab", StringComparison.Ordinal))
            {
                child.transform.SetParent(script.transform, false);
            }
            Type component = type == typeof(GameObject) ? (field.Name.Contains("Button") ? typeof(UnityEngine.UI.Button) : field.Name.Contains("Camera") ? typeof(Camera) : null)
                : typeof(Transform).IsAssignableFrom(type) ? null : Concrete(type);
            Component list = MakeList(field, child, SceneLoading.CreatePrefab);
            Component added = list ?? (component == null ? null : child.AddComponent(component));
            if (added != null && list == null && component.Assembly == game && depth < PlaceholderDepth)
            {
                FillFields(added, depth + 1);
            }
            // a toggle group lets its toggles off: ShopWindow.ShowCategoryTabs turns its tabs off, then the first on,
            // so that the first one's change shows its items (one left on from before would not change)
            if (added is UnityEngine.UI.ToggleGroup)
            {
                ((UnityEngine.UI.ToggleGroup)added).allowSwitchOff = true;
            }
            if (added is UnityEngine.UI.Button || added is UnityEngine.UI.Toggle)
            {
                GameObject label = SceneLoading.CreatePrefab("Text");
                label.AddComponent<UnityEngine.UI.Text>();
                label.transform.SetParent(child.transform, false);
            }
            return child;
        });
        PlaceLabels(script);
    }

    /// <summary>Puts each label (Text field) that the script's object holds directly in what the game's code shows or
    /// hides it with, as its prefab holds it: the script's field named as the label (less a trailing "Text") and
    /// "Base" (ShopItemViewModel's Count in its CountBase), or for a button's label a word before its "Button"
    /// (BuyItemNotification's BuyButtonText on its BuyLockedButton: the BuyButton has its own); else beside a label so
    /// placed whose name is its own less a word (a LimitRed beside its Limit); else in the part (a GameObject or
    /// Transform field, IsPart) that its name begins with and goes on from (ContextMenuButton's NewIndicatorText in its
    /// NewIndicator, EmployeeSlotViewModel's LockedLevelLabel in its Locked, ZooLevelViewModel's CurrentLevel in its
    /// Current); else, where the game's code reaches
    /// the label's parent (ParentReached: HireEmployeeButtonViewModel's DiscountText, its badge shown or hidden), a
    /// badge of its own, named as the label and "Base". A [Header] group of fields whose first field is a part holds
    /// the group's other fields (BoosterGameWindow's KeysView its KeysAmount, its ItemOverview its OverviewList), as
    /// the inspector shows them under the part. A view shown filled or empty (ShopItemViewModel, a list's spare item)
    /// then holds its other parts in its FilledState, which it hides when empty.</summary>
    private static void PlaceLabels(Component script)
    {
        FieldInfo[] fields = script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        // the object of a field that the script's object holds directly (made for the field)
        Func<FieldInfo, Transform> direct = f =>
        {
            object value = f.GetValue(script);
            Transform held = value is GameObject ? ((GameObject)value).transform : value is Component ? ((Component)value).transform : null;
            return held != null && held.parent == script.transform ? held : null;
        };
        Dictionary<string, Transform> placed = new Dictionary<string, Transform>();
        foreach (FieldInfo label in fields.Where(f => f.FieldType == typeof(UnityEngine.UI.Text) && direct(f) != null).OrderBy(f => f.Name.Length).ToArray())
        {
            string stem = Regex.Replace(label.Name, "(.)Text$", "$1");
            string named = "^(" + label.Name + "|" + stem + ")Base$" + (Regex.IsMatch(stem, ".Button$") ? "|^" + stem.Substring(0, stem.Length - 6) + "[A-Z][a-z0-9]*Button$" : "");
            FieldInfo[] holders = fields.Where(f => f.FieldType != typeof(UnityEngine.UI.Text) && direct(f) != null && Regex.IsMatch(f.Name, named)).ToArray();
            string beside = placed.Keys.FirstOrDefault(p => Regex.IsMatch(label.Name, "^" + p + "[A-Z][a-z0-9]*$"));
            FieldInfo part = fields.FirstOrDefault(f => IsPart(f) && direct(f) != null && Regex.IsMatch(label.Name, "^" + f.Name + "[A-Z]"));
            Transform holder = holders.Length == 1 ? direct(holders[0]) : beside != null ? placed[beside] : part != null ? direct(part) : null;
            if (holder == null && ParentReached(script.GetType(), label))
            {
                GameObject badge = SceneLoading.CreatePrefab(label.Name + "Base");
                badge.AddComponent<RectTransform>();
                badge.transform.SetParent(script.transform, false);
                holder = badge.transform;
            }
            if (holder != null)
            {
                direct(label).SetParent(holder, false);
                placed[label.Name] = holder;
            }
        }
        // a [Header] group of the script's fields whose first field is a part holds the group's other fields
        foreach (IGrouping<Type, FieldInfo> declared in script.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GroupBy(f => f.DeclaringType))
        {
            Transform group = null;
            foreach (FieldInfo field in declared.OrderBy(f => f.MetadataToken))
            {
                if (field.IsDefined(typeof(HeaderAttribute), false))
                {
                    group = IsPart(field) ? direct(field) : null;
                }
                else if (group != null && direct(field) != null)
                {
                    direct(field).SetParent(group, false);
                }
            }
        }
        GameObject filled = script.GetType().GetField("FilledState")?.GetValue(script) as GameObject;
        if (filled != null)
        {
            foreach (Transform other in script.transform.Cast<Transform>().Where(t => t != filled.transform && t.name != "EmptyState").ToArray())
            {
                other.SetParent(filled.transform, false);
            }
        }
    }

    /// <summary>Whether the field is a part of its script's object, one that the code shows or hides: a GameObject
    /// or a Transform.</summary>
    private static bool IsPart(FieldInfo field)
    {
        return field.FieldType == typeof(GameObject) || typeof(Transform).IsAssignableFrom(field.FieldType);
    }

    /// <summary>Whether the game's code of the type (or of a game type it derives from) reaches the field's parent
    /// (field.transform.parent): in a method's IL, the field loaded (ldfld), then its transform and that one's parent
    /// got (callvirt).</summary>
    private static bool ParentReached(Type type, FieldInfo field)
    {
        for (; type != null && type.Module == field.Module; type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                byte[] il = method.GetMethodBody()?.GetILAsByteArray() ?? new byte[0];
                for (int i = 0; i + 15 <= il.Length; i++)
                {
                    if (il[i] == 0x7B && BitConverter.ToInt32(il, i + 1) == field.MetadataToken && il[i + 5] == 0x6F && il[i + 10] == 0x6F
                        && type.Module.ResolveMethod(BitConverter.ToInt32(il, i + 6)).Name == "get_transform"
                        && type.Module.ResolveMethod(BitConverter.ToInt32(il, i + 11)).Name == "get_parent")
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>The list of a field the Lists table names, on the holder, or null: its item prefab (Prefab) is an
    /// asset carrying the item's script, filled as a placeholder's under the list (a game script above it is found
    /// there) and taken out (and a DragObject if the script is a drag's data
    /// provider); a list's items sit in its object's layout group (its LayoutGroup); a swipe list scrolls its own object
    /// (ContentWrapper), whose children (made by make) are its pages, three grids of ItemsPerPage items, as
    /// UpdatableWrapContent shows them (the middle one the page selected).</summary>
    private static Component MakeList(FieldInfo field, GameObject holder, Func<string, GameObject> make)
    {
        string[] entry = ListOf(field);
        if (entry == null)
        {
            return null;
        }
        GameObject item = SceneLoading.CreatePrefab(entry[1]);
        item.AddComponent<RectTransform>();
        Component view = item.AddComponent(_components.First(t => t.Name == entry[1] || t.FullName == entry[1]));
        // a view that is a button or a toggle (entry[3]) has it on its object (its field of that type), and its click
        // or change calls the view's handler (entry[4]); a button's view has no toggle
        Component control = entry.Length > 3 ? item.AddComponent(_components.First(t => t.FullName == entry[3])) : null;
        // filled under the list, as a part of the prefab holding it: a field naming a game script above the list is
        // that script (a tip category's tip window)
        item.transform.SetParent(holder.transform, false);
        FillFields(view, 1);
        WireControls(view);
        item.transform.SetParent(null, false);
        foreach (FieldInfo toggle in view.GetType().GetFields().Where(f => f.FieldType == typeof(UnityEngine.UI.Toggle) && control is UnityEngine.UI.Button))
        {
            UnityEngine.Object.DestroyImmediate(((Component)toggle.GetValue(view)).gameObject);
            toggle.SetValue(view, null);
        }
        if (control != null)
        {
            ControlCall.Add(item, view, entry[4]);
        }
        // an item the player drags (a stored product into the park) carries the DragObject that starts its drag
        if (view is GalsaNia.Scripts.UI.IDragObjectDataProvider)
        {
            item.AddComponent<GalsaNia.Scripts.UI.DragObject>();
        }
        Component list = holder.AddComponent(field.FieldType);
        GalsaNia.Quatatia.Helper.SwipeListConfig swipe = list as GalsaNia.Quatatia.Helper.SwipeListConfig;
        if (swipe == null)
        {
            // its items sit in the layout group on its object (a grid)
            ((GalsaNia.Quatatia.Helper.ListConfig)list).Prefab = item;
            ((GalsaNia.Quatatia.Helper.ListConfig)list).LayoutGroup = (UnityEngine.UI.LayoutGroup)holder.AddComponent(Concrete(typeof(UnityEngine.UI.LayoutGroup)));
            return list;
        }
        swipe.Prefab = item;
        swipe.ItemsPerPage = int.Parse(entry[2]);
        swipe.ContentWrapper = holder.AddComponent<Assets.Quatatia.Helper.UpdatableWrapContent>();
        swipe.ContentWrapper.content = holder.GetComponent<RectTransform>();
        for (int i = 0; i < 3; i++)
        {
            GameObject page = make("Page" + i);
            page.AddComponent<RectTransform>();
            page.AddComponent<UnityEngine.UI.GridLayoutGroup>();
            page.transform.SetParent(holder.transform, false);
        }
        return list;
    }

    /// <summary>The Lists table's entry of a field, or null.</summary>
    private static string[] ListOf(FieldInfo field)
    {
        return Lists.FirstOrDefault(l => l[0] == Key(field.DeclaringType) + "." + field.Name);
    }

    /// <summary>The type itself, or for an abstract one the concrete component type nearest below it (by name
    /// among those as near).</summary>
    private static Type Concrete(Type type)
    {
        if (!type.IsAbstract)
        {
            return type;
        }
        Func<Type, int> distance = t =>
        {
            int steps = 0;
            for (; t != null && t != type; t = t.BaseType)
            {
                steps++;
            }
            return t == null ? int.MaxValue : steps;
        };
        return _components.Where(t => !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t))
            .OrderBy(distance).ThenBy(t => t.Name, StringComparer.Ordinal).FirstOrDefault();
    }

    /// <summary>Sets the public fields Unity deserializes whatever the scene holds, left empty: a string is empty
    /// (a loca key the scene leaves unset, as Unity gives it), a list or array is
    /// empty, or holds the prefabs named after it ("Type.Field/<enum value>"), the script's children with its
    /// component or the elements PrefabData gives it; an object of a serializable class is a blank one (its fields set
    /// in turn); an asset (a mixer, a font) is the blank one the host makes under "Type.Field", other art stays empty.</summary>
    private static void SetValueFields(object owner, Component script, int depth = 0)
    {
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(owner) == null))
        {
            Type type = field.FieldType;
            if (type == typeof(string))
            {
                field.SetValue(owner, field.IsNotSerialized ? null : string.Empty);
            }
            else if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                string[][] data = PrefabData.Where(d => d[0] == Key(owner.GetType()) + "." + field.Name).ToArray();
                foreach (string[] part in data.Where(d => typeof(Component).IsAssignableFrom(element)))
                {
                    GameObject child = SceneLoading.CreatePrefab(part[1]);
                    child.AddComponent<RectTransform>();
                    child.transform.SetParent(script.transform, false);
                    Component value = child.AddComponent(element);
                    FieldInfo kind = element.GetFields().First(f => f.FieldType.IsEnum);
                    kind.SetValue(value, Enum.Parse(kind.FieldType, part[1]));
                    UnityEngine.UI.Toggle toggle = child.GetComponent<UnityEngine.UI.Toggle>();
                    if (toggle != null)
                    {
                        toggle.isOn = true;
                    }
                }
                Component[] children = typeof(Component).IsAssignableFrom(element)
                    ? script.transform.Cast<Transform>().Select(c => c.GetComponent(element)).Where(c => c != null).ToArray() : new Component[0];
                System.Collections.IList list = type.IsArray ? Array.CreateInstance(element, children.Length) : (System.Collections.IList)Activator.CreateInstance(type);
                for (int i = 0; i < children.Length; i++)
                {
                    if (type.IsArray)
                    {
                        list[i] = children[i];
                    }
                    else
                    {
                        list.Add(children[i]);
                    }
                }
                field.SetValue(owner, list);
                foreach (GameObject prefab in Resources.LoadAll<GameObject>(Key(owner.GetType()) + "." + field.Name).Where(p => !type.IsArray))
                {
                    object pair = Activator.CreateInstance(element);
                    element.GetFields().First(f => f.FieldType == typeof(GameObject)).SetValue(pair, prefab);
                    FieldInfo kind = element.GetFields().First(f => f.FieldType.IsEnum);
                    kind.SetValue(pair, Enum.Parse(kind.FieldType, prefab.name));
                    list.Add(pair);
                }
                foreach (string[] part in data.Where(d => !typeof(Component).IsAssignableFrom(element)))
                {
                    object value = Activator.CreateInstance(element);
                    FieldInfo kind = element.GetFields().First(f => f.FieldType.IsEnum);
                    FieldInfo kinds = element.GetFields().First(f => f.FieldType.IsArray && f.FieldType.GetElementType().IsEnum);
                    kind.SetValue(value, Enum.Parse(kind.FieldType, part[1]));
                    object[] values = part.Skip(2).Select(n => Enum.Parse(kinds.FieldType.GetElementType(), n)).ToArray();
                    Array array = Array.CreateInstance(kinds.FieldType.GetElementType(), values.Length);
                    Array.Copy(values, array, values.Length);
                    kinds.SetValue(value, array);
                    list.Add(value);
                }
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                field.SetValue(owner, Resources.Load(Key(owner.GetType()) + "." + field.Name, type));
            }
            else if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && depth < 4)
            {
                object value = Activator.CreateInstance(type);
                SetValueFields(value, script, depth + 1);
                field.SetValue(owner, value);
            }
        }
    }

    /// <summary>Puts the object (a prefab or a scene object, by its name in the host's tables) on its layer of the
    /// Colliders table, with its box collider if the table gives one (a row naming a folder stands for the objects
    /// in it that no row names and that do not walk, carrying no Animator); a park object that does not walk has the
    /// box on its model, which turns with it on its cells.</summary>
    private static void SetCollider(GameObject go, string name)
    {
        string[] entry = Colliders.FirstOrDefault(c => c[0] == name)
            ?? Colliders.FirstOrDefault(c => c[0].EndsWith("/", StringComparison.Ordinal) && name.StartsWith(c[0], StringComparison.Ordinal) && go.GetComponent<Animator>() == null);
        if (entry == null)
        {
            return;
        }
        go.layer = LayerMask.NameToLayer(entry[1]);
        if (entry.Length > 2)
        {
            // a park object that does not walk has its box on its model: a child at the box's centre whose
            // GameObjectOffset RenderComponent keeps over the object's cells as it turns the object about its cell's
            // corner (the box turning with it)
            GameObject holder = go;
            Vector3 center = Vector(entry[2]);
            if (name.StartsWith("prefabs/park/", StringComparison.Ordinal) && go.GetComponent<Animator>() == null)
            {
                holder = SceneLoading.CreatePrefab("model");
                holder.transform.SetParent(go.transform, false);
                holder.transform.localPosition = center;
                holder.layer = go.layer;
                holder.AddComponent<GalsaNia.Quatatia.Park.Scripts.GameObjectOffset>();
                center = Vector3.zero;
            }
            BoxCollider box = holder.AddComponent<BoxCollider>();
            box.center = center;
            box.size = Vector(entry[3]);
        }
    }

    /// <summary>A vector written "x,y,z".</summary>
    private static Vector3 Vector(string xyz)
    {
        float[] at = xyz.Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(at[0], at[1], at[2]);
    }

    /// <summary>A type's name as the host's lists name it: a nested type after the one it is in ("FontManager.Fonts").</summary>
    private static string Key(Type type)
    {
        return type.DeclaringType == null ? type.Name : Key(type.DeclaringType) + "." + type.Name;
    }

    /// <summary>Creates the scene's objects and wakes them (Awake, OnEnable), as Unity does when it loads the scene.</summary>
    public static bool LoadScene()
    {
        Assembly game = Assembly.Load("Quatatia");
        Assembly[] assemblies = { game, typeof(GameObject).Assembly, Assembly.Load("Plugins"), typeof(Program).Assembly };
        Type[] all = assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(UnityEngine.Object).IsAssignableFrom(t)).ToArray();
        _components = all.Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();
        Func<string, Type> named = n => all.FirstOrDefault(t => t.FullName == n || t.Name == n);
        Resources.Maker = path => MakePlaceholder(path, named, n => _components.FirstOrDefault(t => t.Assembly == game && t.Name == n && !t.IsAbstract));
        Type[][] scripts = Scene.Select(o => o.Skip(1).Select(named).ToArray()).ToArray();
        string missing = string.Join(", ", Scene.SelectMany(o => o.Skip(1)).Concat(Prefabs.SelectMany(o => o.Skip(1)).Select(n => n.Split(':').Last())).Concat(Lists.Select(l => l[1])).Where(n => named(n) == null));
        if (missing.Length > 0)
        {
            Console.Error.WriteLine("The scene's and prefabs' scripts are not in the build: " + missing);
            return false;
        }
        foreach (string[] prefab in Prefabs)
        {
            if (prefab.Length > 1 && named(prefab[1]) != null && !typeof(Component).IsAssignableFrom(named(prefab[1])))
            {
                // an asset: a blank one of its type
                UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(named(prefab[1]));
                asset.name = prefab[0].Split('/', '.').Last();
                Resources.Provide(prefab[0], asset);
                continue;
            }
            GameObject root = SceneLoading.CreatePrefab(prefab[0].Split('/', '.').Last());
            foreach (string part in prefab.Skip(1))
            {
                GameObject holder = root;
                string script = part;
                if (part.Contains('@'))
                {
                    string[] child = part.Split('@', ':');
                    // a child's path names its parent ("ball/spin"); a path already made takes the script too
                    Transform made = root.transform.Find(child[0]);
                    holder = made != null ? made.gameObject : SceneLoading.CreatePrefab(child[0].Split('/').Last());
                    holder.transform.SetParent(child[0].Contains('/') ? root.transform.Find(child[0].Substring(0, child[0].LastIndexOf('/'))) : root.transform, false);
                    holder.transform.localPosition = Vector(child[1]);
                    script = child[2];
                }
                Component added = holder.AddComponent(named(script));
                if (added is Renderer)
                {
                    // a renderer's material is art: a blank one
                    ((Renderer)added).sharedMaterial = new Material((Shader)null);
                }
                // an action spot's owner is the object it belongs to; a component the script's object carries is that
                // one (a drag cursor's own image is its icon); a "...Prefab" field's object is the prefab named after the
                // field ("Script.Field"); the other objects a script names are children
                SetObjectFields(added, field =>
                {
                    if (field.FieldType == typeof(Transform))
                    {
                        return root;
                    }
                    if (field.FieldType != typeof(GameObject) && holder.GetComponent(field.FieldType) != null)
                    {
                        return holder;
                    }
                    GameObject asset = field.Name.EndsWith("Prefab", StringComparison.Ordinal) ? Resources.Load<GameObject>(Key(added.GetType()) + "." + field.Name) : null;
                    if (asset != null)
                    {
                        return asset;
                    }
                    Transform named = holder.transform.Find(field.Name);
                    if (named != null)
                    {
                        return named.gameObject;
                    }
                    GameObject ui = SceneLoading.CreatePrefab(field.Name);
                    ui.transform.SetParent(holder.transform, false);
                    return ui;
                });
            }
            foreach (string[] data in PrefabData.Where(d => d[0] == prefab[0]))
            {
                Component script = root.GetComponent(named(data[1].Split('.')[0]));
                FieldInfo field = script.GetType().GetField(data[1].Split('.')[1]);
                field.SetValue(script, Convert.ChangeType(data[2], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            }
            SetCollider(root, prefab[0]);
            Resources.Provide(prefab[0], root);
        }
        SceneLoading.Load(create =>
        {
            for (int i = 0; i < Scene.Length; i++)
            {
                string[] path = Scene[i][0].Split('/');
                GameObject go = create(path.Last());
                if (path.Length > 1)
                {
                    go.transform.SetParent(GameObject.Find(string.Join("/", path.Take(path.Length - 1))).transform, false);
                }
                foreach (Type script in scripts[i])
                {
                    // a legacy animation plays its clip: a blank one (art)
                    Animation animation = go.AddComponent(script) as Animation;
                    if (animation != null)
                    {
                        animation.clip = new AnimationClip { name = go.name };
                    }
                }
                SetCollider(go, Scene[i][0]);
            }
            // the scene's camera, tagged as Unity's new scenes tag it; its rig above the entrance, looking down on
            // the park (what the camera does not see, the game leaves alone: animals off screen stand still)
            GameObject.Find("Main Camera").tag = "MainCamera";
            GameObject.Find("Camera Rig").transform.position = new Vector3(38, 20, 5);
            GameObject.Find("Camera Rig").transform.rotation = Quaternion.Euler(45, 0, 0);
            // each minigame bar shows for the minigame type its object is named after (hidden as it woke)
            foreach (Transform bar in GameObject.Find("MinigameUIs").transform)
            {
                Component ui = bar.GetComponent(named("MinigameUI"));
                FieldInfo type = ui.GetType().GetField("Type");
                type.SetValue(ui, Enum.Parse(type.FieldType, bar.name));
            }
            // Bootstrap's input modules
            GameObject events = GameObject.Find("EventSystem");
            Component bootstrap = GameObject.Find("Bootstrap").GetComponent(scripts[0].Last());
            bootstrap.GetType().GetField("TouchInput").SetValue(bootstrap, events.GetComponent<UnityEngine.EventSystems.TouchInputModule>());
            bootstrap.GetType().GetField("MouseInput").SetValue(bootstrap, events.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>());
            // the feeding buckets drag the feeding cursor (the cursor type each bucket's scene object sets)
            foreach (Component bucket in GameObject.FindObjectsOfType(named("FeedingBucket")))
            {
                FieldInfo cursor = bucket.GetType().GetField("dragCursorType");
                cursor.SetValue(bucket, Enum.Parse(cursor.FieldType, "AnimalFeed"));
            }
            // the serialized fields the scene sets: each UI object a script names is the scene's object of that
            // name (the canvases and overlays scripts share) or else its own object of that name, with that
            // component; an overlay image has its own canvas; the scripts on those objects get theirs in turn
            // the scene's objects any script may name: all but the parts of a scripted object (a scene object under it)
            int[] shared = Enumerable.Range(0, Scene.Length).Where(i => !Scene[i][0].Contains('/') || Scene.First(o => o[0] == Scene[i][0].Split('/')[0]).Length == 1).ToArray();
            System.Collections.Generic.HashSet<Component> set = new System.Collections.Generic.HashSet<Component>();
            Component[] unset;
            while ((unset = GameObject.FindObjectsOfType<Component>().Where(c => c.GetType().Assembly == game && set.Add(c)).ToArray()).Length > 0)
            {
                foreach (Component script in unset)
                {
                    foreach (string[] array in SceneArrays.Where(a => a[0].StartsWith(Key(script.GetType()) + ".", StringComparison.Ordinal)))
                    {
                        script.GetType().GetField(array[0].Split('.')[1]).SetValue(script, array.Skip(1).Select(GameObject.Find).ToArray());
                    }
                    SetValueFields(script, script);
                    // a component on the script's own object is that one (a transform a script names is another
                    // object's, as EffectManager's OverlayParent, the effects' UI parent), a part of the script's object
                    // named after the field (at any depth) is that part, no other script's (a feeding widget's buckets,
                    // the sound's sources, the placement bar's price display, the friend park bar's bubble), a script
                    // the scene lists is the scene's; a prefab named after the field is that prefab
                    SetObjectFields(script, field =>
                    {
                        if (field.FieldType != typeof(GameObject) && field.FieldType != typeof(Transform) && script.GetComponent(field.FieldType) != null)
                        {
                            return script.gameObject;
                        }
                        Transform part = script.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == field.Name && t != script.transform);
                        if (part != null)
                        {
                            return part.gameObject;
                        }
                        bool ownObject = shared.Any(i => Scene[i][0].Split('/').Last() == field.Name && scripts[i].Contains(field.FieldType));
                        if (field.FieldType.Assembly == game && shared.Any(i => scripts[i].Contains(field.FieldType)) && !ownObject)
                        {
                            return ((Component)GameObject.FindObjectOfType(field.FieldType)).gameObject;
                        }
                        if (ListOf(field) != null)
                        {
                            GameObject list = create(field.Name);
                            list.AddComponent<RectTransform>();
                            list.transform.SetParent(script.transform, false);
                            MakeList(field, list, create);
                            return list;
                        }
                        GameObject ui = Resources.Load<GameObject>(script.GetType().Name + "." + field.Name)
                            ?? (shared.Any(i => Scene[i][0].Split('/').Last() == field.Name) ? GameObject.Find(field.Name) : create(field.Name));
                        if (field.FieldType == typeof(UnityEngine.UI.Image))
                        {
                            ui.AddComponent<Canvas>();
                        }
                        return ui;
                    });
                }
            }
        });
        return true;
    }
}

/// <summary>Part of the host's prefabs: the call a list item's button (its click) or toggle (its change), or a
/// pager, slider or input field (its change) makes to its script, which the prefab holds as a persistent call of the
/// control's event (Instantiate copies it with the prefab, pointed at the clone); the control's value goes with it,
/// to a method that takes one.</summary>
public class ControlCall : MonoBehaviour
{
    public Component Target;
    public string Method;
    // the object the prefab's call passes in place of the control's value (a filter toggle's CategoryFilter)
    public Component Argument;

    /// <summary>The call on the control's object to the target's method (with the argument, if any).</summary>
    public static void Add(GameObject control, Component target, string method, Component argument = null)
    {
        ControlCall call = control.AddComponent<ControlCall>();
        call.Target = target;
        call.Method = method;
        call.Argument = argument;
    }

    private void Awake()
    {
        UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
        UnityEngine.UI.Toggle toggle = GetComponent<UnityEngine.UI.Toggle>();
        UnityEngine.UI.Slider slider = GetComponent<UnityEngine.UI.Slider>();
        UnityEngine.UI.InputField input = GetComponent<UnityEngine.UI.InputField>();
        if (button != null)
        {
            button.onClick.AddListener(() => Target.SendMessage(Method, Argument));
        }
        else if (toggle != null)
        {
            toggle.onValueChanged.AddListener(on => Target.SendMessage(Method, Argument != null ? Argument : (object)on));
        }
        else if (slider != null)
        {
            slider.onValueChanged.AddListener(value => Target.SendMessage(Method, value));
        }
        else if (input != null)
        {
            input.onValueChanged.AddListener(text => Target.SendMessage(Method, text));
        }
        else
        {
            GetComponent<GalsaNia.Scripts.Components.AmountPager>().OnValueChanged.AddListener(() => Target.SendMessage(Method));
        }
    }
}
