// "GamePlay", the Last Card match: Deck with its six hand locations and prefabs (card, suit-only card, player,
// red arrow, target circle), the four icon frames, the suit and Last Card dialogs, the effects, the doors and
// their "SlideDoors" clip, message box, chat log, pause menu, round and match summaries, NetworkMessageManager.
using UnityEngine;

/// <summary>
/// Builds the GamePlay scene from blank placeholder art, wiring each game component's fields to the
/// objects and prefabs made here. Build makes the camera and AppGlobal, then the Deck with its hand
/// locations, prefabs and clips, then the icon frames, dialogs, effects, doors and overlays; each
/// private helper returns the prefab or component its caller stores. Order matters where one part
/// feeds another: the card prefab must exist before the suit dialog takes it. Depth is set by z:
/// the camera sits at z -10, so a more negative z stands nearer it and in front of the table at z
/// 0. Panels are built at scale 1, so their children's local positions are plain world offsets.
/// </summary>
public static class GamePlayScene
{
    /// <summary>
    /// Card size in world units, used by the card prefab, the suit-only prefab and the
    /// hand-location markers, so a marker matches a card: 0.5 x 0.72 is 50 x 72 pixels at
    /// SceneKit's 100 pixels a unit.
    /// </summary>
    private const float CardWidth = 0.5f;
    private const float CardHeight = 0.72f;

    public static void Build()
    {
        // With the camera at z -10 and its near clip at 0.3, anything with z above -9.7 is in
        // view; the awards box at -9.4 is the nearest object here.
        SceneKit.MakeCamera();
        SceneKit.AddAppGlobal();

        GameObject deckObject = new GameObject("Deck");
        Deck deck = deckObject.AddComponent<Deck>();
        // The Alarm clip sits on an AudioSource component of the Deck object, not in one of Deck's
        // fields.
        deckObject.AddComponent<AudioSource>().clip = SceneKit.BlankClip("Alarm");
        deck.m_HandLocationsParent = HandLocations();
        deck.m_cardPrefab = CardPrefab();
        deck.m_PlayingCardSuitOnlyPrefab = Prefab<PlayingCardSuitOnly>("PlayingCardSuitOnly", CardWidth, CardHeight);
        // The debug text exists so Deck's field is set, but it is disabled and draws nothing.
        deck.m_GUIText_Debug = new GameObject("DebugText").AddComponent<GUIText>();
        deck.m_GUIText_Debug.enabled = false;
        deck.m_TargetCircle = Prefab<TargetCircle>("TargetCircle", 0.8f, 0.8f);
        deck.m_RedArrowPrefab = Prefab<RedArrow>("RedArrow", 0.3f, 0.15f);
        // The player prefab has no art: only a PhotonView and a Player. It is stored in Deck and
        // also handed to EngineLoop.AddResource under the name PF_Player.
        GameObject player = new GameObject("PF_Player");
        player.AddComponent<PhotonView>();
        deck.m_PlayerPrefab = player.AddComponent<Player>();
        EngineLoop.AddResource("PF_Player", player);
        deck.m_Audio_CardSwitch = SceneKit.BlankClip("CardSwitch");
        deck.m_Audio_Reversed = SceneKit.BlankClip("Reversed");
        deck.m_Audio_Skipped = SceneKit.BlankClip("Skipped");
        deck.m_Audio_NukeDrop = SceneKit.BlankClip("NukeDrop");
        deck.m_Audio_Victory = SceneKit.BlankClip("Victory");
        deck.m_Audio_Defeat = SceneKit.BlankClip("Defeat");
        // The hint box is a child of the Deck object at z -4; at 1.7 x 0.8 around (3.1, -1.75) it
        // spans x 2.25 to 3.95 and y -2.15 to -1.35, inside the 4 x 2.4 half-view.
        MeshRenderer hint = Panel("CardHintBox", deckObject.transform, new Vector3(3.1f, -1.75f, -4), 1.7f, 0.8f);
        hint.gameObject.AddComponent<CardHintBox3D>();
        // The panel keeps scale 1, so Caption's scale-back is 1 and the 0.04 character size is the
        // real letter size.
        SceneKit.Caption("Text", string.Empty, hint.transform, new Vector3(0, 0, -0.05f)).characterSize = 0.04f;

        // Only the four seats get icon frames; the Deck and Pile positions have none.
        foreach (Globals.CardPosition position in new[] { Globals.CardPosition.Player_Bottom, Globals.CardPosition.Player_Left, Globals.CardPosition.Player_Top, Globals.CardPosition.Player_Right })
        {
            IconFrame(position);
        }
        // Takes deck.m_cardPrefab, so CardPrefab must already have run above.
        SuitChooseDialog(deck.m_cardPrefab);
        LastCardDialog();
        Effects();
        Doors();

        // At z -6 the message box stands in front of the hint box (-4) and behind the dialogs
        // (-7).
        GameObject message = SceneKit.MakeObject("MessageBox", null, new Vector3(0, 1.2f, -6));
        message.AddComponent<MessageBox>();
        SceneKit.Caption("Text", string.Empty, message.transform, Vector3.zero);

        GameChatLog chat = new GameObject("GameChatLog").AddComponent<GameChatLog>();
        // Both chat lines share one point and the LowerLeft anchor, so their text grows up and
        // right from (-3.95, -1.45).
        chat.m_TextMesh_Yellow = ChatLine("Latest", new Vector3(-3.95f, -1.45f, -1));
        chat.m_TextMesh_White = ChatLine("Earlier", new Vector3(-3.95f, -1.45f, -1));

        GameObject network = new GameObject("NetworkMessageManager");
        // A fixed view id: both processes build this same scene, so each NetworkMessageManager
        // carries view 1 and Photon RPCs sent to that view reach its counterpart.
        network.AddComponent<PhotonView>().viewID = 1;
        network.AddComponent<NetworkMessageManager>();

        // The pause button stands at the top right, at z -2, in front of the table.
        MeshRenderer pause = SceneKit.Quad("Pause Button", null, new Vector3(3.6f, 2.35f, -2), 0.8f, 0.35f, SceneKit.BlankMaterial(new Color(0.2f, 0.3f, 0.6f)));
        // Under the 0.8 x 0.35 face, Caption scales its text by 1/0.8 and 1/0.35 so the letters
        // keep their shape.
        SceneKit.Caption("Caption", "Pause", pause.transform, new Vector3(0, 0, -0.05f)).characterSize = 0.06f;
        pause.gameObject.AddComponent<Clickable3DObject>().m_CameraTag = string.Empty;
        // The pause menu at z -9 stands in front of the dialogs and summaries; GameMenu puts
        // Resume at y 0.45 and Quit 0.9 lower, at -0.45.
        pause.gameObject.AddComponent<PauseButton>().m_PauseMenu = SceneKit.GameMenu("PauseMenu", new Vector3(0, 0.45f, -9), "Resume", "Quit");

        GamePlayScreen screen = new GameObject("GamePlayScreen").AddComponent<GamePlayScreen>();
        screen.m_RoundSummary = Summary("RoundSummary", SummaryScreen3D.SummaryType.RoundSummary);
        // Menu buttons are children of the summary panel; at local z -0.1 they stand in front of
        // the panel at -8.
        screen.m_RoundSummary.m_Continue = SceneKit.MenuButton(screen.m_RoundSummary.transform, "Continue", new Vector3(0, -2.05f, -0.1f));
        screen.m_MatchSummary = Summary("MatchSummary", SummaryScreen3D.SummaryType.MatchSummary);
        // With 3.2-wide faces at x -1.8 and 1.8, the two buttons span -3.4 to -0.2 and 0.2 to 3.4,
        // leaving a 0.4 gap so no click lands on both.
        screen.m_MatchSummary.m_NextMatch = SceneKit.MenuButton(screen.m_MatchSummary.transform, "Next Match", new Vector3(-1.8f, -2.05f, -0.1f));
        screen.m_MatchSummary.m_MainMenu = SceneKit.MenuButton(screen.m_MatchSummary.transform, "Main Menu", new Vector3(1.8f, -2.05f, -0.1f));

        GameObject saving = SceneKit.MakeObject("SavingMessage", null, new Vector3(0, -1.2f, -9.2f));
        // The fade component sits on the same object as SavingMessage, whose caption starts empty.
        saving.AddComponent<MeshFadeRecursive>();
        saving.AddComponent<SavingMessage>().m_Caption = SceneKit.Caption("Caption", string.Empty, saving.transform, Vector3.zero);

        // At z -9.4 the awards box stands in front of the saving message (-9.2) and pause menu
        // (-9).
        MeshRenderer award = Panel("AwardsBox", null, new Vector3(0, 0.4f, -9.4f), 5f, 1.6f);
        AwardsBox awards = award.gameObject.AddComponent<AwardsBox>();
        // Header, body and description sit at y 0.55, 0.1 and -0.4, all inside the panel's
        // half-height of 0.8.
        awards.m_TextMesh_Header = SceneKit.Caption("Header", "AWARD UNLOCKED", award.transform, new Vector3(0, 0.55f, -0.05f));
        awards.m_TextMesh_Body = SceneKit.Caption("Body", string.Empty, award.transform, new Vector3(0, 0.1f, -0.05f));
        awards.m_TextMesh_Description = SceneKit.Caption("Description", string.Empty, award.transform, new Vector3(0, -0.4f, -0.05f));
        awards.m_TextMesh_Description.characterSize = 0.05f;
        awards.m_AudioClip_Show = SceneKit.BlankClip("Award");

        // AdBannerManager and its banner live across scenes from Logo (Logo.cs); DoorAnimater shows the banner here.
    }

    // A dark width x height panel at its own scale (its mesh has the size), so its children keep their places.
    private static MeshRenderer Panel(string name, Transform parent, Vector3 localPosition, float width, float height)
    {
        // The panel keeps scale 1; its size lives only in the mesh.
        GameObject go = SceneKit.MakeObject(name, parent, localPosition);
        Mesh mesh = new Mesh();
        // The mesh has no vertices; its bounds alone carry the width x height.
        mesh.bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = SceneKit.BlankMaterial(new Color(0.1f, 0.1f, 0.2f));
        return renderer;
    }

    // The six hand locations, in the order Deck seats players (the human first), then the deck and the pile.
    private static GameObject HandLocations()
    {
        // The parent is left at the origin with no rotation, so each marker's position and
        // rotation are also its world values.
        GameObject parent = new GameObject("HandLocations");
        HandLocation(parent, Globals.CardPosition.Player_Bottom, new Vector3(0, -1.85f, 0), 0);
        // Side seats are turned 90 and -90 degrees and the top seat 180, so each marker faces the
        // table's centre.
        HandLocation(parent, Globals.CardPosition.Player_Left, new Vector3(-3.6f, 0.4f, 0), 90);
        HandLocation(parent, Globals.CardPosition.Player_Top, new Vector3(0, 1.9f, 0), 180);
        HandLocation(parent, Globals.CardPosition.Player_Right, new Vector3(3.6f, 0.4f, 0), -90);
        // Deck and pile stand 1.4 apart at y 0.45, left and right of centre.
        HandLocation deckLocation = HandLocation(parent, Globals.CardPosition.Deck, new Vector3(-0.7f, 0.45f, 0), 0);
        // The picture name "deck" lets `screen` list the deck's back when it shows.
        deckLocation.m_PlayingCardBack = Back(deckLocation.transform, 45, "deck");
        deckLocation.m_PlayingCardBack_Alternate = Back(deckLocation.transform, 55, "deck");
        // The outline is 1.1 x 1.1 of the marker's own scale, 0.55 x 0.792 in the world, a rim
        // just wider than the card; at local z 0.02 it lies behind it.
        deckLocation.m_CardOutline = SceneKit.Quad("Outline", deckLocation.transform, new Vector3(0, 0, 0.02f), 1.1f, 1.1f, SceneKit.BlankMaterial(Color.yellow)).gameObject;
        HandLocation(parent, Globals.CardPosition.Pile, new Vector3(0.7f, 0.45f, 0), 0);
        return parent;
    }

    private static HandLocation HandLocation(GameObject parent, Globals.CardPosition position, Vector3 at, float angle)
    {
        // The marker is named by its position, e.g. "Player_Bottom", and shows green.
        MeshRenderer marker = SceneKit.Quad(position.ToString(), parent.transform, at, CardWidth, CardHeight, SceneKit.BlankMaterial(new Color(0, 1, 0)));
        marker.transform.rotation = Quaternion.Euler(0, 0, angle);
        HandLocation location = marker.gameObject.AddComponent<HandLocation>();
        location.m_CardPosition = position;
        location.m_LocalTransform = marker.transform;
        // At 0.3 of the scaled marker, the debug arrow is 0.15 x 0.216 in the world.
        location.m_DebugArrow = SceneKit.Quad("DebugArrow", marker.transform, Vector3.zero, 0.3f, 0.3f, SceneKit.BlankMaterial(Color.red));
        return location;
    }

    // A card back picture of the atlas cell index (45 the back, 55 the flashing back), covering its card.
    private static PlayingCardBack Back(Transform card, int index, string picture = "")
    {
        // At scale 1 under the card the back has exactly the card's size; local z 0.01 puts it
        // just behind the face.
        PlayingCardBack back = SceneKit.Quad("Back " + index, card, new Vector3(0, 0, 0.01f), 1, 1, SceneKit.BlankMaterial(Color.white, picture)).gameObject.AddComponent<PlayingCardBack>();
        back.m_cardIndex = index;
        return back;
    }

    // The card: its face, the two backs, the outline that flashes on playable cards, its emitter.
    private static PlayingCard CardPrefab()
    {
        MeshRenderer face = SceneKit.Quad("PlayingCard", null, Vector3.zero, CardWidth, CardHeight, SceneKit.BlankMaterial(Color.white));
        // In the card prefab both backs start hidden and unnamed, so `screen` does not list them.
        Back(face.transform, 45).GetComponent<Renderer>().enabled = false;
        Back(face.transform, 55).GetComponent<Renderer>().enabled = false;
        GameObject outline = SceneKit.Quad("Outline", face.transform, new Vector3(0, 0, 0.02f), 1.1f, 1.1f, SceneKit.BlankMaterial(Color.yellow)).gameObject;
        // The sparks emitter starts with emit off and gives no particles until it is turned on.
        SceneKit.MakeObject("Sparks", face.transform, Vector3.zero).AddComponent<ParticleEmitter>().emit = false;
        PlayingCard card = face.gameObject.AddComponent<PlayingCard>();
        card.m_CardOutline = outline;
        // An empty camera tag, as on every clickable built in these scenes.
        card.m_CameraTag = string.Empty;
        card.m_Audio_DealClip = SceneKit.BlankClip("Deal");
        card.m_Audio_PlayClip = SceneKit.BlankClip("Play");
        card.m_Audio_DrawClip = SceneKit.BlankClip("Draw");
        card.m_Audio_TallyClip = SceneKit.BlankClip("Tally");
        return SceneKit.MakePrefab<PlayingCard>(face.gameObject);
    }

    /// <summary>
    /// Builds a white quad of the given size with component T, optionally named as a picture, and
    /// returns T from the new prefab.
    /// </summary>
    private static T Prefab<T>(string name, float width, float height, string picture = "") where T : Component
    {
        MeshRenderer quad = SceneKit.Quad(name, null, Vector3.zero, width, height, SceneKit.BlankMaterial(Color.white, picture));
        quad.gameObject.AddComponent<T>();
        return SceneKit.MakePrefab<T>(quad.gameObject);
    }

    /// <summary>
    /// Returns the GameObject, so callers take its ParticleEmitter with GetComponent.
    /// </summary>
    private static GameObject Emitter(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ParticleEmitter>();
        EngineLoop.MakePrefab(go);
        return go;
    }

    // An icon frame: background, avatar, name and points, three progress blocks, three rad symbols, the wild-mode
    // emitter and the turn timer meter. IconFrame places itself by its card position.
    private static void IconFrame(Globals.CardPosition position)
    {
        // The meter comes first in the scene, so it hides itself (IconFrameMeter.Start) before IconFrame.Start hides the
        // renderers of an empty seat's frame, and shows again with the frame.
        MeshRenderer meter = SceneKit.Quad("Meter", null, Vector3.zero, 1.4f, 0.1f, SceneKit.BlankMaterial(Color.red, "turn timer"));
        // Made before the panel and reparented after, so the meter comes first in the scene.
        meter.gameObject.AddComponent<IconFrameMeter>();
        MeshRenderer background = Panel("IconFrame " + position, null, Vector3.zero, 1.6f, 0.5f);
        Transform t = background.transform;
        meter.transform.parent = t;
        // The meter spans y -0.4 to -0.3, just below the panel's lower edge at -0.25.
        meter.transform.localPosition = new Vector3(0, -0.35f, -0.01f);
        IconFrame frame = background.gameObject.AddComponent<IconFrame>();
        frame.m_CardPosition = position;
        frame.m_Background = background;
        frame.m_IconAvatar_MeshRenderer = SceneKit.Quad("Avatar", t, new Vector3(-0.6f, 0, -0.01f), 0.35f, 0.4f, SceneKit.BlankMaterial(Color.white));
        frame.m_TextMesh_Name = SceneKit.Caption("Name", string.Empty, t, new Vector3(0.05f, 0.1f, -0.02f));
        frame.m_TextMesh_Name.characterSize = 0.05f;
        frame.m_TextMesh_Points = SceneKit.Caption("Points", "0", t, new Vector3(0.05f, -0.1f, -0.02f));
        frame.m_TextMesh_Points.characterSize = 0.05f;
        // One set of four materials serves the frame's three blocks and three symbols.
        Material blockOn = SceneKit.BlankMaterial(Color.yellow, "progress block");
        Material blockOff = SceneKit.BlankMaterial(Color.gray);
        Material radOn = SceneKit.BlankMaterial(new Color(0, 1, 0), "rad symbol");
        Material radOff = SceneKit.BlankMaterial(Color.gray);
        for (int i = 0; i < 3; i++)
        {
            // Blocks stack at y -0.15, 0 and 0.15 on the right edge and start with the off
            // material.
            ProgressBlock block = SceneKit.Quad("ProgressBlock " + i, t, new Vector3(0.65f, -0.15f + 0.15f * i, -0.01f), 0.15f, 0.1f, blockOff).gameObject.AddComponent<ProgressBlock>();
            block.m_Material_Active = blockOn;
            block.m_Material_Disabled = blockOff;
            // Symbols sit at x 0.3, 0.5 and 0.7, above the panel's top edge at 0.25.
            RadSymbol rad = SceneKit.Quad("RadSymbol " + i, t, new Vector3(0.3f + 0.2f * i, 0.38f, -0.01f), 0.15f, 0.15f, radOff).gameObject.AddComponent<RadSymbol>();
            rad.m_Material_Active = radOn;
            rad.m_Material_Disabled = radOff;
        }
        SceneKit.MakeObject("WildMode", t, Vector3.zero).AddComponent<ParticleEmitter>();
        // Called once per frame, so each of the four frames gets its own pattern button prefab.
        frame.m_LastCardButtonPrefab = PatternButtonPrefab();
        // Each frame builds its own R.I.P. box prefab as well.
        GameObject eliminated = SceneKit.MakeObject("EliminatedBox", null, Vector3.zero);
        SceneKit.Caption("Text", "R.I.P.", eliminated.transform, Vector3.zero);
        EngineLoop.MakePrefab(eliminated);
        frame.m_EliminatedBoxPrefab = eliminated;
        frame.m_AudioClip_WildMode = SceneKit.BlankClip("WildMode");
        frame.m_AudioClip_Extinguish = SceneKit.BlankClip("Extinguish");
    }

    // A Last Card pattern button: its colour's picture, the green check and red X it gets when pressed.
    private static LastCardButton PatternButtonPrefab()
    {
        // The null material is replaced when LastCardButton sets the red one.
        MeshRenderer face = SceneKit.Quad("LastCardButton", null, Vector3.zero, 0.5f, 0.5f, null);
        LastCardButton button = LastCardButton(face, true);
        // At 0.6 of the 0.5 face, check and X are 0.3 across, wider than the face, at z -0.05 in
        // front of it.
        button.m_GreenCheck = SceneKit.Quad("Check", face.transform, new Vector3(0, 0, -0.05f), 0.6f, 0.6f, SceneKit.BlankMaterial(new Color(0, 1, 0), "check")).gameObject;
        button.m_RedX = SceneKit.Quad("X", face.transform, new Vector3(0, 0, -0.05f), 0.6f, 0.6f, SceneKit.BlankMaterial(Color.red, "X")).gameObject;
        return SceneKit.MakePrefab<LastCardButton>(face.gameObject);
    }

    // A LastCardButton with its four colours (pictures named by colour where the button shows as a picture).
    private static LastCardButton LastCardButton(MeshRenderer face, bool pictures)
    {
        LastCardButton button = face.gameObject.AddComponent<LastCardButton>();
        // With pictures set, the material names the colour so `screen` lists the pattern buttons
        // by colour; the four control buttons get no picture name.
        button.m_Material_Red = SceneKit.BlankMaterial(Color.red, pictures ? "Red" : "");
        button.m_Material_Green = SceneKit.BlankMaterial(new Color(0, 1, 0), pictures ? "Green" : "");
        button.m_Material_Blue = SceneKit.BlankMaterial(new Color(0, 0, 1), pictures ? "Blue" : "");
        button.m_Material_Yellow = SceneKit.BlankMaterial(Color.yellow, pictures ? "Yellow" : "");
        button.m_Audio_PressCorrect = SceneKit.BlankClip("PressCorrect");
        button.m_Audio_PressIncorrect = SceneKit.BlankClip("PressIncorrect");
        // Every button starts red.
        face.sharedMaterial = button.m_Material_Red;
        return button;
    }

    // The suit choice after a Joker: a panel with its caption; the dialog makes its four suit cards from the card prefab.
    private static void SuitChooseDialog(PlayingCard cardPrefab)
    {
        // Shares its place and depth (z -7) with the Last Card dialog.
        MeshRenderer panel = Panel("SuitChooseDialog", null, new Vector3(0, 0.45f, -7), 3.6f, 1.4f);
        SceneKit.Caption("Caption", "Choose a Suit", panel.transform, new Vector3(0, 0.38f, -0.05f)).characterSize = 0.06f;
        panel.gameObject.AddComponent<SuitChooseDialog>().m_cardPrefab = cardPrefab;
    }

    // The Last Card call: a panel with its caption, the pattern of buttons (with plus signs between them) and,
    // below it, the four coloured buttons the player presses in the pattern's order.
    private static void LastCardDialog()
    {
        MeshRenderer panel = Panel("LastCardDialog", null, new Vector3(0, 0.45f, -7), 4.8f, 1.4f);
        SceneKit.Caption("Caption", "LAST CARD!", panel.transform, new Vector3(0, 0.45f, -0.05f)).characterSize = 0.06f;
        LastCardDialog dialog = panel.gameObject.AddComponent<LastCardDialog>();
        dialog.m_LastCardButtonPrefab = PatternButtonPrefab();
        dialog.m_PlusSignPrefab = SceneKit.Quad("PlusSign", null, Vector3.zero, 0.15f, 0.15f, SceneKit.BlankMaterial(Color.white, "+")).gameObject;
        // The plus sign is built as a plain quad and only then turned into a prefab.
        EngineLoop.MakePrefab(dialog.m_PlusSignPrefab);
        dialog.m_Audio_LastCardSuceeded = SceneKit.BlankClip("LastCardSucceeded");
        // At y -0.75 the controls span -0.975 to -0.525, just below the panel's lower edge at
        // -0.25.
        GameObject controls = SceneKit.MakeObject("LastCardButtonsControl", null, new Vector3(0, -0.75f, -7));
        // Cast to ButtonColor by index, so this order must match the enum's values 0 to 3.
        string[] colours = { "Red", "Green", "Blue", "Yellow" };
        for (int i = 0; i < colours.Length; i++)
        {
            // Buttons stand at x -1.5, -0.5, 0.5 and 1.5: 1 apart with 0.8-wide faces, leaving 0.2
            // between them.
            MeshRenderer face = SceneKit.Quad(colours[i], controls.transform, new Vector3(-1.5f + i, 0, 0), 0.8f, 0.45f, null);
            LastCardButton(face, false).m_ButtonColor = (LastCardButton.ButtonColor)i;
            face.gameObject.AddComponent<Clickable3DObject>().m_CameraTag = string.Empty;
        }
        dialog.m_LastCardButtonsControl = controls;
    }

    // EffectManager with its card blast, nuke and scrolling text prefabs.
    private static void Effects()
    {
        EffectManager effects = new GameObject("EffectManager").AddComponent<EffectManager>();
        GameObject blast = new GameObject("CardBlastEffect");
        CardBlastEffect cardBlast = blast.AddComponent<CardBlastEffect>();
        cardBlast.m_FireBallPrefab = Emitter("FireBall").GetComponent<ParticleEmitter>();
        cardBlast.m_SmokeBallPrefab = Emitter("SmokeBall").GetComponent<ParticleEmitter>();
        cardBlast.m_SmallExplosionClip = SceneKit.BlankClip("SmallExplosion");
        // The blast becomes a prefab only after its fields are set, so the prefab carries them.
        effects.m_CardBlastEffectPrefab = SceneKit.MakePrefab<CardBlastEffect>(blast);

        NukeEffect nuke = new GameObject("NukeEffect").AddComponent<NukeEffect>();
        nuke.m_FirePlumePrefab = Emitter("FirePlume").GetComponent<ParticleEmitter>();
        nuke.m_SmokePlumePrefab = Emitter("SmokePlume").GetComponent<ParticleEmitter>();
        nuke.m_FireRingPrefab = Emitter("FireRing").GetComponent<ParticleEmitter>();
        GameObject fire = new GameObject("NukeFire");
        // NukeFire uses a ParticleSystem, unlike the ParticleEmitter prefabs beside it.
        nuke.m_NukeFirePrefab = fire.AddComponent<ParticleSystem>();
        EngineLoop.MakePrefab(fire);
        nuke.m_NukeShockwavePrefab = Prefab<NukeShockwave>("NukeShockwave", 1, 1);
        nuke.m_NukeExplosionClip = SceneKit.BlankClip("NukeExplosion");
        effects.m_NukeEffectPrefab = SceneKit.MakePrefab<NukeEffect>(nuke.gameObject);

        GameObject text = new GameObject("ScrollingText");
        ScrollingText3D scrolling = text.AddComponent<ScrollingText3D>();
        scrolling.m_TextMesh = SceneKit.Caption("Text", string.Empty, text.transform, Vector3.zero);
        scrolling.m_TextMesh.characterSize = 0.07f;
        scrolling.m_BackgroundTransform = SceneKit.Quad("Background", text.transform, new Vector3(0, 0, 0.05f), 1.2f, 0.3f, SceneKit.BlankMaterial(Color.black)).transform;
        effects.m_ScrollingTextPrefab = SceneKit.MakePrefab<ScrollingText3D>(text);
    }

    // The doors over the table; DoorAnimater plays "SlideDoors" forward to open them and backward to close them.
    // The clip has no curves here, so the door panels are left out: they would never slide off the table.
    private static void Doors()
    {
        GameObject doors = new GameObject("Doors");
        // A one-second clip with no curves: playing it moves nothing but lets DoorAnimater run its
        // open and close steps.
        AnimationClip clip = new AnimationClip();
        clip.name = "SlideDoors";
        clip.length = 1f;
        Animation animation = doors.AddComponent<Animation>();
        // Off, so the doors do not play when the scene starts.
        animation.playAutomatically = false;
        // Added under its own name, so it is played by the name "SlideDoors".
        animation.AddClip(clip, clip.name);
        DoorAnimater animater = doors.AddComponent<DoorAnimater>();
        animater.m_DoorsSound = SceneKit.BlankClip("Doors");
    }

    private static TextMesh ChatLine(string name, Vector3 position)
    {
        // No parent, so Caption applies no scale-back.
        TextMesh line = SceneKit.Caption(name, string.Empty, null, position);
        line.anchor = TextAnchor.LowerLeft;
        line.characterSize = 0.04f;
        return line;
    }

    // A summary: its panel, title, the columns (descriptions, then 1st to 4th) and the leader line.
    private static SummaryScreen3D Summary(string name, SummaryScreen3D.SummaryType type)
    {
        // At 9 x 5.8 the panel is one unit larger than the 8 x 4.8 view, half a unit past each
        // edge, so it covers the table.
        MeshRenderer panel = Panel(name, null, new Vector3(0, 0, -8), SceneKit.ViewWidth + 1, SceneKit.ViewHeight + 1);
        SummaryScreen3D summary = panel.gameObject.AddComponent<SummaryScreen3D>();
        summary.m_SummaryType = type;
        Transform t = panel.transform;
        summary.m_Title = SceneKit.Caption("Title", string.Empty, t, new Vector3(0, 2.05f, -0.05f));
        // Descriptions stand at x -2.9, the four places at -1.2, 0.2, 1.6 and 3.0, 1.4 apart.
        summary.m_Descriptions = Column("Descriptions", t, -2.9f);
        summary.m_First = Column("First", t, -1.2f);
        summary.m_Second = Column("Second", t, 0.2f);
        summary.m_Third = Column("Third", t, 1.6f);
        summary.m_Fourth = Column("Fourth", t, 3.0f);
        summary.m_Leader = SceneKit.Caption("Leader", string.Empty, t, new Vector3(0, -1.3f, -0.05f));
        return summary;
    }

    private static TextMesh Column(string name, Transform parent, float x)
    {
        TextMesh column = SceneKit.Caption(name, string.Empty, parent, new Vector3(x, 1.6f, -0.05f));
        // UpperCenter with y 1.6 makes each column grow downward from just under the title at
        // 2.05.
        column.anchor = TextAnchor.UpperCenter;
        column.characterSize = 0.045f;
        return column;
    }
}
