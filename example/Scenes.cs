/*
 * Builds each named scene in code. build picks one of four builders and throws for any other name.
 * Small helpers create objects, either at the world origin or at their parent's local origin, as
 * well as inactive objects, components, collider buttons and labels. buildGame links the match,
 * stage, court, ball, referee, two teams of two players and the whole match interface. buildChoose
 * lays out five pages of five level buttons. buildMain sets up the reward mark, the achievement
 * list, flying coins and diamonds, and the store. buildLoading gives the loading controller its
 * slider.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds each scene's objects and wires them as the scene file would. There is no art: models,
/// effects and sprites are blank placeholders. The interface lives under "UI Root", far from the
/// court, so that its colliders never meet the ball.
/// </summary>
public static class Scenes
{
	public static void build(string scene)
	{
		switch (scene)
		{
			case "game": buildGame(); break;
			case "choose": buildChoose(); break;
			case "main": buildMain(); break;
			case "loading": buildLoading(); break;
			// A bad scene argument to Program therefore ends in an ArgumentException.
			default: throw new ArgumentException("no scene named " + scene);
		}
	}

	private static GameObject make(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		// A child is parented first and then has its local position zeroed, so it sits on its
		// parent's origin whatever the parent's scale or place.
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	private static GameObject hidden(string name, GameObject parent)
	{
		GameObject go = make(name, parent);
		go.SetActive(false);
		return go;
	}

	private static T add<T>(string name, GameObject parent) where T : Component, new()
	{
		return make(name, parent).AddComponent<T>();
	}

	/// <summary>A button with a collider whose click calls onClick, as NGUI's button would.</summary>
	private static GameObject button(string name, GameObject parent, UIEventListener.VoidDelegate onClick)
	{
		GameObject go = make(name, parent);
		// The collider gives the button something to be hit; UIEventListener.Get returns the
		// object's listener, adding one if it has none.
		go.AddComponent<BoxCollider>();
		UIEventListener.Get(go).onClick = onClick;
		return go;
	}

	private static UILabel label(string name, GameObject parent, string text)
	{
		UILabel l = add<UILabel>(name, parent);
		l.text = text;
		return l;
	}

	private static GameObject uiRoot()
	{
		GameObject root = make("UI Root", null);
		root.transform.position = new Vector3(1000, 0, 0);
		// As NGUI's UIRoot: the 480 pixels of the screen's height are 2 units of the world.
		root.transform.localScale = Vector3.one * (2f / 480);
		// With this scale, a child at local y 240 sits 240 × 2/480 = 1 world unit above the root.
		return root;
	}

	private static void buildGame()
	{
		Match match = add<Match>("Match", null);
		Stage stage = add<Stage>("Stage", null);
		// Match and Stage are linked both ways before the scene's first frame runs.
		stage.match = match;
		stage.lightEffect = Engine.Prefab(new GameObject("LightEffect"));
		match.stage = stage;
		GameObject audio = make("Audio", null);
		// Audio.playSound calls source.PlayOneShot, so the source has to be set here.
		audio.AddComponent<Audio>().source = audio.AddComponent<AudioSource>();
		SandEffect sand = add<SandEffect>("SandEffect", null);
		// The sand and hit effects start as inactive children of SandEffect.
		sand.sand = hidden("Sand", sand.gameObject);
		sand.hit = hidden("Hit", sand.gameObject);
		GameObject cam = make("Camera", null);
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 5, 15);

		match.floor = make("Floor", null);
		BoxCollider floor = match.floor.AddComponent<BoxCollider>();
		// The floor is 40 by 40 and 1 thick, centred half a unit down, so its top face lies at y =
		// 0, where the players stand.
		floor.center = new Vector3(0, -0.5f, 0);
		floor.size = new Vector3(40, 1, 40);
		// The net hangs from 1.43 to 2.43 across the middle of the court.
		match.groundDivider = make("Net", null);
		match.groundDivider.transform.position = new Vector3(0, 1.93f, 0);
		// The net spans x from -5 to 5, wider than the court's 8 units, and is 0.1 deep.
		match.groundDivider.AddComponent<BoxCollider>().size = new Vector3(10, 1, 0.1f);

		GameObject ball = make("VolleyBall", null);
		match.volleyBall = ball.AddComponent<VolleyBall>();
		ball.AddComponent<Rigidbody>();
		// The Rigidbody makes the ball fall under Physics.gravity, the same value Consts.ACCEL
		// copies.
		ball.AddComponent<SphereCollider>().radius = VolleyBall.BALL_RADIUS;
		ball.AddComponent<TrailRenderer>();
		make("model", ball).AddComponent<MeshRenderer>();
		// The shadow is a separate root object, not a child of the ball, so it does not follow the
		// ball's transform.
		match.volleyBall.shadow = make("Shadow", null);
		match.volleyBall.shadow.AddComponent<MeshRenderer>();

		match.referee = add<Referee>("Referee", null);
		// The referee stands at x = 5.5, just outside the court's half width of 4.
		match.referee.transform.position = new Vector3(5.5f, 0, 0);
		make("caipan", match.referee.gameObject).AddComponent<Animation>();

		// The side multiplies z in buildTeam: red plays on positive z with male players, blue on
		// negative z with female ones.
		match.redTeam = buildTeam("red", 1, Player.MALE);
		match.blueTeam = buildTeam("blue", -1, Player.FEMALE);

		GameObject root = uiRoot();
		GameUI ui = add<GameUI>("GameUI", root);
		stage.gameUI = ui;
		// Program.swipe looks up DragArea by name; its collider takes the touches, and its
		// DragDetector is given the stage.
		GameObject dragArea = make("DragArea", root);
		dragArea.AddComponent<BoxCollider>();
		ui.dragDetector = dragArea.AddComponent<DragDetector>();
		ui.dragDetector.stage = stage;
		GameObject hint = hidden("DragHint", root);
		ui.dragHint = hint.AddComponent<DragHint>();
		// The slider is on the same hidden object, which DragHint.startSlider activates.
		ui.dragHint.slider = hint.AddComponent<UISlider>();

		ui.tipToChoose = add<TipToChoose>("TipToChoose", root);
		ui.tipToChoose.dragDetector = ui.dragDetector;
		ui.tipToChoose.defenceShow = hidden("DefenceTip", ui.tipToChoose.gameObject);
		ui.tipToChoose.spikeShow = hidden("SpikeTip", ui.tipToChoose.gameObject);
		// DownHand and UpHand are children of SpikeTip, so they can only show while the spike tip
		// is active; UpHand is the target of SpikeTip's UIPlayTween.
		ui.tipToChoose.downHand = make("DownHand", ui.tipToChoose.spikeShow);
		ui.tipToChoose.upHandShow = ui.tipToChoose.spikeShow.AddComponent<UIPlayTween>();
		ui.tipToChoose.upHandShow.tweenTarget = make("UpHand", ui.tipToChoose.spikeShow);
		ui.tipToServe = add<TipToServe>("TipToServe", root);
		ui.tipToServe.dragDetector = ui.dragDetector;
		ui.tipToServe.tip = hidden("ServeTip", ui.tipToServe.gameObject);
		match.touchToStart = add<TouchToStart>("TouchToStart", root);
		label("TouchLabel", match.touchToStart.gameObject, "touch to start");
		// TouchToStart is deactivated after its label is added, so the label is hidden with it.
		match.touchToStart.gameObject.SetActive(false);

		// Scores are ScoreTweeners that GameUI.updateScore tweens; rounds are plain labels set by
		// updateRound.
		ui.redScore = scoreLabel("RedScore", root);
		ui.blueScore = scoreLabel("BlueScore", root);
		ui.redRound = label("RedRound", root, "0");
		ui.blueRound = label("BlueRound", root, "0");

		GameObject pausePanel = hidden("PausePanel", root);
		// showPause is declared before the button so that the lambda can capture it; it is
		// assigned on the next line, before any click can arrive.
		UIPlayTween showPause = null;
		PauseButton pause = button("PauseButton", root, go => { showPause.Play(true); stage.pauseGame(); }).AddComponent<PauseButton>();
		showPause = pause.gameObject.AddComponent<UIPlayTween>();
		showPause.tweenTarget = pausePanel;
		ResumeButton resume = null;
		// The lambda captures resume, which this same statement assigns, so a click reaches the
		// ResumeButton.
		resume = button("ResumeButton", pausePanel, go => { resume.playSound(); resume.pauseGroupHide(); }).AddComponent<ResumeButton>();
		resume.pausePanel = pausePanel;
		resume.pauseButton = pause;
		resume.stage = stage;
		// The pause panel's restart button is given that panel; the fail panel's restart button
		// below is given null.
		restartButton("RestartButton", pausePanel, stage, pausePanel);
		quitButton("QuitButton", pausePanel);

		ui.myFail = add<FailPanel>("FailPanel", root);
		ui.myVectory = add<VectoryPanel>("VectoryPanel", root);
		// Only the fail panel gets a restart button; the victory panel's button area holds just
		// its quit button.
		GameObject failButtons = resultPanel(ui.myFail.gameObject, "Fail");
		restartButton("FailRestart", failButtons, stage, null);
		ui.myFail.buttonArea = failButtons;
		ui.myVectory.buttonArea = resultPanel(ui.myVectory.gameObject, "Vectory");
		FailPanel f = ui.myFail;
		// The out parameters write the created parts straight into the panel's fields.
		resultParts(f.gameObject, out f.myTeamFlag, out f.oppoTeamFlag, out f.myScore, out f.oppoScore, out f.rewardNumber, out f.coinReward, out f.diamondReward);
		VectoryPanel v = ui.myVectory;
		resultParts(v.gameObject, out v.myTeamFlag, out v.oppoTeamFlag, out v.myScore, out v.oppoScore, out v.rewardNumber, out v.coinReward, out v.diamondReward);

		RoundEndUI roundEnd = add<RoundEndUI>("RoundEndUI", root);
		// The round-end panel starts hidden, and its flags and round labels live inside it.
		roundEnd.panel = hidden("RoundEndPanel", roundEnd.gameObject);
		roundEnd.myTeamFlag = add<UISprite>("MyFlag", roundEnd.panel);
		roundEnd.oppoTeamFlag = add<UISprite>("OppoFlag", roundEnd.panel);
		roundEnd.myRound = label("MyRound", roundEnd.panel, "0");
		roundEnd.oppoRound = label("OppoRound", roundEnd.panel, "0");
		NoEnergyUI noEnergy = add<NoEnergyUI>("NoEnergyUI", root);
		noEnergy.dialog = hidden("NoEnergyDialog", noEnergy.gameObject);
	}

	private static Team buildTeam(string name, int side, int gender)
	{
		Team team = add<Team>(name, null);
		// Players stand 2 units either side of x = 0 and 6 units from the net: red at z = 6, blue
		// at z = -6.
		team.player1 = buildPlayer(name + "1", team, new Vector3(-2, 0, 6 * side), gender);
		team.player2 = buildPlayer(name + "2", team, new Vector3(2, 0, 6 * side), gender);
		return team;
	}

	private static Player buildPlayer(string name, Team team, Vector3 position, int gender)
	{
		Player player = add<Player>(name, team.gameObject);
		player.transform.position = position;
		// Math.Sign recovers the side, 1 or -1, from z, so each player gets its own side's facing
		// from Team.getFaceTo.
		player.transform.rotation = Team.getFaceTo(Math.Sign(position.z));
		player.team = team;
		player.gender = gender;
		player.model = make("model", player.gameObject);
		player.model.AddComponent<Animation>();
		player.leftHandTracker = add<PositionTracker>("leftHand", player.model);
		// Each hand tracker sits 1.4 up and 0.5 forward on the model, 0.3 to its side; the dev
		// command logs their positions.
		player.leftHandTracker.transform.localPosition = new Vector3(-0.3f, 1.4f, 0.5f);
		player.rightHandTracker = add<PositionTracker>("rightHand", player.model);
		player.rightHandTracker.transform.localPosition = new Vector3(0.3f, 1.4f, 0.5f);
		return player;
	}

	private static ScoreTweener scoreLabel(string name, GameObject parent)
	{
		UILabel l = label(name, parent, "0");
		ScoreTweener tween = l.gameObject.AddComponent<ScoreTweener>();
		tween.label = l;
		return tween;
	}

	private static void restartButton(string name, GameObject parent, Stage stage, GameObject pausePanel)
	{
		RestartButton restart = null;
		// A click only starts the restart. The tween below targets the parent panel, and its
		// onFinished calls restartGameTweenEnd, so the restart finishes after the tween.
		restart = button(name, parent, go => restart.restartGameTweenBegin()).AddComponent<RestartButton>();
		restart.stage = stage;
		restart.pausePanel = pausePanel;
		restart.energyCost = label("EnergyCost", restart.gameObject, "");
		restart.myUIPlayTween = restart.gameObject.AddComponent<UIPlayTween>();
		restart.myUIPlayTween.tweenTarget = parent;
		restart.myUIPlayTween.onFinished.Add(new EventDelegate(restart.restartGameTweenEnd));
	}

	private static void quitButton(string name, GameObject parent)
	{
		QuitButton quit = null;
		quit = button(name, parent, go => quit.quitPressed()).AddComponent<QuitButton>();
		// The SceneSwitch sits on the quit button itself.
		quit.sceneSwitch = quit.gameObject.AddComponent<SceneSwitch>();
	}

	/// <summary>
	/// The panel waits scaled to nothing, so that its Start has set the flags, until its tween
	/// grows it; its button area waits hidden, with a quit button.
	/// </summary>
	private static GameObject resultPanel(GameObject panel, string prefix)
	{
		panel.transform.localScale = Vector3.zero;
		panel.AddComponent<TweenScale>().from = Vector3.zero;
		panel.AddComponent<UIPlayTween>();
		GameObject buttons = hidden(prefix + "Buttons", panel);
		buttons.AddComponent<UIPlayTween>();
		// Each button area gets a quit button named after the prefix, such as FailQuit or
		// VectoryQuit.
		quitButton(prefix + "Quit", buttons);
		return buttons;
	}

	private static void resultParts(GameObject panel, out UISprite myFlag, out UISprite oppoFlag, out UILabel myScore,
		out UILabel oppoScore, out UILabel reward, out GameObject coin, out GameObject diamond)
	{
		// Both result panels use the same child names, which Program.show tells apart by the
		// parent's name.
		myFlag = add<UISprite>("MyFlag", panel);
		oppoFlag = add<UISprite>("OppoFlag", panel);
		myScore = label("MyScore", panel, "");
		oppoScore = label("OppoScore", panel, "");
		reward = label("RewardNumber", panel, "");
		// Coin and diamond rewards are UITextures, handed back as their GameObjects.
		coin = add<UITexture>("CoinReward", panel).gameObject;
		diamond = add<UITexture>("DiamondReward", panel).gameObject;
	}

	private static void buildChoose()
	{
		GameObject root = uiRoot();
		ChooseMenuRoot menu = add<ChooseMenuRoot>("ChooseMenuRoot", root);
		menu.startEnergyNum = label("StartEnergyNum", root, "");
		UIPanel scroll = add<UIPanel>("ScrollView", root);
		// The clip region is one page, 800 by 480, and pages sit 800 apart in x, so one page fills
		// the view at a time.
		scroll.baseClipRegion = new Vector4(0, 0, 800, 480);
		ChooseLevelArrow arrows = add<ChooseLevelArrow>("ChooseLevelArrow", root);
		arrows.myScrollView = scroll;
		arrows.arrowLeft = make("ArrowLeft", root);
		arrows.arrowLeft.AddComponent<BoxCollider>();
		arrows.arrowRight = make("ArrowRight", root);
		arrows.arrowRight.AddComponent<BoxCollider>();
		for (int p = 0; p < 5; p++)
		{
			// Page and button names end in their number from 1, as ChooseLevel reads them.
			ChooseLevel page = add<ChooseLevel>("Page" + (p + 1), scroll.gameObject);
			page.transform.localPosition = new Vector3(800 * p, 0, 0);
			arrows.myUICenter[p] = page.gameObject.AddComponent<UICenterOnClick>();
			// ChooseMenuRoot.chooseLevels has five slots, one for each page of this loop.
			menu.chooseLevels[p] = page;
			for (int b = 0; b < 5; b++)
			{
				// For example, page index 1 and button index 2 give Page2Button3.
				GameObject levelButton = make("Page" + (p + 1) + "Button" + (b + 1), page.gameObject);
				levelButton.AddComponent<BoxCollider>();
				page.CLButton[b] = levelButton;
				page.CLButtonBlack[b] = make("Black", levelButton);
				page.chooseLabel[b] = make("Label", levelButton);
				page.chooseLabel[b].AddComponent<UISprite>();
				// The label's TweenScale targets 1.2 times its size in x and y.
				page.chooseLabel[b].AddComponent<TweenScale>().to = new Vector3(1.2f, 1.2f, 1);
				page.chooseedTip[b] = make("Tip", levelButton);
			}
		}
	}

	private static void buildMain()
	{
		GameObject root = uiRoot();
		MainButtonClick main = add<MainButtonClick>("MainButtonClick", root);
		main.targetPoint = add<UISprite>("TargetPoint", root);
		// The reward mark starts disabled.
		main.targetPoint.enabled = false;
		add<UISprite>("CountryFlag", root).gameObject.AddComponent<CountryFlagCT>();

		UIPanel panel = add<UIPanel>("AchievePanel", root);
		panel.baseClipRegion = new Vector4(0, 0, 600, 400);
		AchieveCT achieve = add<AchieveCT>("AchieveCT", root);
		achieve.myGrid = make("Grid", panel.gameObject);
		achieve.myGrid.AddComponent<UIGrid>();
		GameObject row = Engine.Prefab(new GameObject("Row"));
		row.AddComponent<UISprite>();
		AchieveShow show = row.AddComponent<AchieveShow>();
		show.collectButton = make("Collect", row);
		show.collectButton.AddComponent<BoxCollider>();
		show.childName = label("Name", row, "");
		show.childDescription = label("Description", row, "");
		show.achieveNumber = label("Number", row, "");
		show.rewardType = add<UISprite>("RewardType", row);
		show.rewardNumber = label("RewardNumber", row, "");
		// The row gets its parts, is passed to Engine.Prefab again, and then becomes AchieveCT's
		// prefab.
		Engine.Prefab(row);
		achieve.myPrefab = row;

		MoneyFlyAction coins = add<MoneyFlyAction>("MoneyFlyAction", root);
		coins.flyObject = hidden("FlyCoin", root);
		coins.counter = make("CoinCounter", root).transform;
		// Counter positions are in UI Root's local units: the coin counter sits at (-300, 200) and
		// the diamond counter at (-200, 200).
		coins.counter.localPosition = new Vector3(-300, 200, 0);
		DiamondFlyAction diamonds = add<DiamondFlyAction>("DiamondFlyAction", root);
		diamonds.flyObject = hidden("FlyDiamond", root);
		diamonds.counter = make("DiamondCounter", root).transform;
		diamonds.counter.localPosition = new Vector3(-200, 200, 0);

		GameObject store = hidden("StoreDialog", root);
		BackButtonCT back = store.AddComponent<BackButtonCT>();
		// The store button activates the dialog together with all of its children.
		button("StoreButton", root, go => store.SetActiveRecursively(true));
		for (int i = 1; i <= 4; i++)
		{
			// A pack's product number is its parent's name.
			GameObject buy = make("Buy", make(i.ToString(), store));
			buy.AddComponent<BoxCollider>();
			buy.AddComponent<CoinCT>();
		}
		// The sale and close buttons call the BackButtonCT on the store dialog.
		button("SaleButton", store, go => back.saleBuy());
		button("CloseButton", store, go => back.hideUIPanel());
	}

	private static void buildLoading()
	{
		LoadingCT loading = add<LoadingCT>("LoadingCT", uiRoot());
		// The slider is on the same object as LoadingCT.
		loading.loadingSlider = loading.gameObject.AddComponent<UISlider>();
	}
}
