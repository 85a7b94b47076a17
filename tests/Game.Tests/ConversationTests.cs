/*
 * Builds a dialog panel by hand, with widgets named as the tests later look them up, and drives
 * conversations by pressing the Interact key through EngineLoop. The constructor saves an action
 * set that binds Interact to E and sets up the camera, the player and the panel. It also records
 * the title of every NotificationDialogDone into done. Tests then enter trigger or talk zones by
 * message, press Use, and read back label texts, active portraits, look-at targets, the camera's
 * look point, agent speed and whether controls are enabled.
 */
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The dialog panel in a scene with Pier, with Interact bound to E as the key bindings screen
/// saves it.
/// </summary>
public class ConversationTests : SceneTest
{
	/// <summary>
	/// The curve rises from 0 to 1 in a tenth of a second; panel fades and camera moves share it so
	/// their transitions end quickly.
	/// </summary>
	static readonly AnimationCurve fade = new AnimationCurve { keys = new[] { new Keyframe(), new Keyframe { time = 0.1f, value = 1 } } };
	Player player;
	DialogNotifcationViewController panel;
	/// <summary>
	/// This holds the title of each finished dialog, in order, so a test can check that a dialog
	/// ended exactly once.
	/// </summary>
	List<string> done = new List<string>();

	/// <summary>
	/// The new object becomes a child of parent. Alpha, 1 by default, is applied only when the
	/// added component is a UIRect.
	/// </summary>
	static T Widget<T>(string name, Component parent, float alpha = 1) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		T widget = go.AddComponent<T>();
		if (widget is UIRect rect)
			rect.alpha = alpha;
		return widget;
	}

	/// <summary>
	/// The panel as its prefab holds it, hidden: a text box and a head icon with the name and a
	/// portrait per actor on each side, each text typed out with its end wired to the panel.
	/// </summary>
	static DialogNotifcationViewController Panel()
	{
		GameObject go = Scene.Make("DialogNotification", Vector3.zero);
		// The panel's own widget starts at alpha 0, hidden until a dialog shows it.
		go.AddComponent<UIWidget>().alpha = 0;
		var view = go.AddComponent<DialogNotifcationViewController>();
		view.transitionAlphaIn = view.transitionAlphaOut = fade;
		view.contextSensitiveHelper = Resources.Load<SOContextSensitiveHelper>("ContextSensitiveHelper");
		view.conversationData = ScriptableObject.CreateInstance<SOConversation>();
		Widget<UISprite>("img_button_interact", Widget<UIWidget>("interact", go.transform, 0));
		foreach (string side in new[] { "left", "right" })
		{
			// Each side's text label sits inside its own textbox widget, which also starts hidden.
			var text = Widget<UILabel>("lbl_conversation_" + side, Widget<UIWidget>("conversation_textbox_" + side, go.transform, 0));
			// When a line finishes typing, the view is told through OnTypewriterFinished.
			EventDelegate.Add(text.gameObject.AddComponent<TypewriterEffect>().onFinished, view.OnTypewriterFinished);
			var head = Widget<UIWidget>("conversation_head_icon_" + side, go.transform, 0);
			Widget<UILabel>("lbl_" + side + "_name", head);
			var avatars = Widget<Transform>("avatars_" + side, head);
			foreach (string actor in new[] { "Pier", "Rintsje", "Farmer" })
				Widget<UISprite>(actor.ToLower() + "_neutral_" + side, avatars);
		}
		foreach (string actor in new[] { "Pier", "Rintsje", "Farmer" })
		{
			var neutral = new SOConversation.ActorData.EmotionData { name = "Neutral", defaultEmotion = true, icon = actor.ToLower() + "_neutral_{0}" };
			// Each actor gets one emotion, Neutral, marked as its default.
			view.conversationData.actors.Add(new SOConversation.ActorData { name = actor, emotions = { neutral } });
		}
		go.SetActive(true);
		return view;
	}

	public ConversationTests()
	{
		GameSettings.Instance.Localization = "English";
		CotDActionSet actions = CotDActionSet.LoadActionSet();
		// Interact is cleared first so that E is its only binding once the set is saved.
		actions.Interact.ClearBindings();
		actions.Interact.AddBinding(new KeyBindingSource(Key.E));
		CotDActionSet.SaveActionSet(actions);
		PlayerCamera camera = Scene.Camera();
		camera.zoomCurve = camera.switchDialogTargetCurve = fade;
		player = Scene.Player(Vector3.zero);
		panel = Panel();
		// The observer is keyed to the panel's transform and stores the title from the
		// notification data.
		NotificationCenter.AddObserver(panel.transform, "NotificationDialogDone", n => done.Add((string)n.Data["title"]));
	}

	/// <summary>Presses the key bound to Interact, then lets half a second pass.</summary>
	void Use()
	{
		// The key is held for exactly one frame, so each Use counts as a single press.
		EngineLoop.SetKey(KeyCode.E, true);
		EngineLoop.RunFrames(1);
		EngineLoop.SetKey(KeyCode.E, false);
		EngineLoop.RunFrames(30);
	}

	string Text(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void ATriggerDialogShowsEachLineThenGivesTheControlsBackOnce()
	{
		NPC rintsje = Scene.Npc<NPC>("Rintsje", new Vector3(0, 0, 4), false);
		GameObject zone = Scene.Make("Zone", Vector3.zero);
		var trigger = zone.AddComponent<DialogTrigger>();
		trigger.possibleTitles.Add("M1_Intro");
		trigger.triggerOnce = true;
		zone.SetActive(true);
		EngineLoop.RunFrames(2);

		zone.SendMessage("OnTriggerEnter", player.collider);
		// The first press opens the dialog. Names, portrait and look-at are set at once, but the
		// first line is still typing.
		Use();
		Assert.False(GameState.Instance.EnableControls);
		Assert.Equal("RINTSJE", Text("lbl_right_name"));
		Assert.Equal("PIER", Text("lbl_left_name"));
		Assert.True(GameObject.Find("rintsje_neutral_right").activeSelf);
		Assert.Equal(player.transform, rintsje.desiredLookatTarget);
		Assert.NotEqual("Pier! There are soldiers at the farm.", Text("lbl_conversation_right"));

		// A press while the line is typing shows the full line.
		Use();
		Assert.Equal("Pier! There are soldiers at the farm.", Text("lbl_conversation_right"));
		// The next press moves on to Pier's line, and 120 frames let it type out.
		Use();
		EngineLoop.RunFrames(120);
		Assert.Equal("Then I will drive them off.", Text("lbl_conversation_left"));
		Assert.Empty(done);

		// A press on the last line ends the dialog, reports its title once and gives the controls
		// back.
		Use();
		Assert.Equal(new[] { "M1_Intro" }, done);
		Assert.True(GameState.Instance.EnableControls);
		Assert.Null(rintsje.desiredLookatTarget);

		// Because the trigger fires only once, another press opens nothing and the controls stay
		// enabled.
		Use();
		Assert.True(GameState.Instance.EnableControls);
	}

	[Fact]
	public void TheCameraLooksBetweenTheSpeakersOfEachLine()
	{
		NPC rintsje = Scene.Npc<NPC>("Rintsje", new Vector3(0, 0, 4), false);
		NPC farmer = Scene.Npc<NPC>("Farmer", new Vector3(6, 0, 0), false);
		GameObject zone = Scene.Make("Zone", Vector3.zero);
		zone.AddComponent<DialogTrigger>().possibleTitles.Add("M1_Farm");
		zone.SetActive(true);
		EngineLoop.RunFrames(2);
		PlayerCamera camera = CharactersController.Instance.playerCamera;

		zone.SendMessage("OnTriggerEnter", player.collider);
		Use();
		// The camera must look at the midpoint between Pier and the line's speaker, within 0.01
		// units.
		Assert.InRange(Vector3.Distance((player.transform.position + rintsje.transform.position) / 2, camera.lookAtPoint), 0, 0.01f);
		Use();
		Use();
		EngineLoop.RunFrames(120);
		Assert.Equal("East, towards the bridge.", Text("lbl_conversation_right"));
		// On the farmer's line the look point moves to the midpoint between Pier and the farmer.
		Assert.InRange(Vector3.Distance((player.transform.position + farmer.transform.position) / 2, camera.lookAtPoint), 0, 0.01f);
	}

	[Fact]
	public void ARequestRefusedDuringADialogLeavesItsNpcOutOfIt()
	{
		NPC farmer = Scene.Npc<NPC>("Farmer", new Vector3(6, 0, 0), false);
		Scene.Npc<NPC>("Rintsje", new Vector3(0, 0, 4), false);
		GameObject zone = Scene.Make("Zone", Vector3.zero);
		zone.AddComponent<DialogTrigger>().possibleTitles.Add("M1_Intro");
		zone.SetActive(true);
		EngineLoop.RunFrames(2);

		zone.SendMessage("OnTriggerEnter", player.collider);
		Use();
		// A second dialog is requested while M1_Intro is running; the farmer must not be drawn in
		// to look at the player.
		NotificationCenter.PostNotification("NotificationShowDialog", farmer, new Hashtable { [0] = "Casual_Farmer_Weather" });
		EngineLoop.RunFrames(2);

		Assert.Null(farmer.desiredLookatTarget);
	}

	/// <summary>A villager with its talk zone as a child, owned by it.</summary>
	static ConversationObject Villager(string name, SOCasualConversations.ConversationGroup group, float z)
	{
		// The talk zone is placed at the villager and made its child, with the villager set as its
		// owner.
		Villager villager = Scene.Npc<Villager>(name, new Vector3(0, 0, z), false);
		GameObject zone = Scene.Make("TalkZone", villager.transform.position, villager.transform);
		var talk = zone.AddComponent<ConversationObject>();
		talk.owner = villager;
		talk.conversationGroup = group;
		zone.SetActive(true);
		return talk;
	}

	[Fact]
	public void AVillagerTalksOnlyInAnAllowedCategoryAndWalksOnAfter()
	{
		// Only Mission1 is allowed, so Geart's group offers nothing while the farmer's does.
		PlayerValues.AllowedConversationCategories = new[] { "Mission1" };
		ConversationObject geart = Villager("Geart", SOCasualConversations.ConversationGroup.Geart, -2);
		ConversationObject farmer = Villager("Farmer", SOCasualConversations.ConversationGroup.Farmer, 2);
		NavMeshAgent agent = farmer.owner.GetComponent<NavMeshAgent>();
		agent.speed = 2;
		int offers = 0;
		NotificationCenter.AddObserver(panel.transform, "NotificationAddInteractionPossiblity", n => offers++);
		EngineLoop.RunFrames(2);

		geart.SendMessage("OnTriggerEnter", player.collider);
		Use();
		Assert.Equal(0, offers);
		Assert.False(PlayerMotionScript.isInDialog);

		geart.SendMessage("OnTriggerExit", player.collider);
		farmer.SendMessage("OnTriggerEnter", player.collider);
		Use();
		Assert.Equal(1, offers);
		// While the farmer talks, its agent stops; after the dialog its speed returns to 2.
		Assert.Equal(0, agent.speed);
		Use();
		Assert.Equal("Rain again. The barley will rot.", Text("lbl_conversation_right"));
		Use();
		Assert.Equal(new[] { "Casual_Farmer_Weather" }, done);
		Assert.Equal(2, agent.speed);
		// The controls must come back within 120 frames after the dialog ends.
		Assert.True(EngineLoop.RunUntil(() => GameState.Instance.EnableControls, 120));
	}
}
