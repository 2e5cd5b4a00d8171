/*
 * Builds each small component into a scene by hand, as a scene file would, then steps the host's
 * frames and checks what it did to its objects, sprites, scenes or layout. Each test passes
 * LoadScene a callback that creates objects through UnityHost.SceneObject and fills their fields,
 * either directly or through Set for private serialized ones. The asserts right after LoadScene
 * see the state once the scene's start-up has run. Timed checks set Application.targetFrameRate to
 * 60, so a time of 500 spans 30 frames, and they assert on either side of that count.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The small components, attached as a scene attaches them, run by the host's frames.
public class ComponentTests : GameTest
{
    /// <summary>
    /// Setup turns A and B off, yet the first check finds them on: once the scene has loaded the
    /// holder is active, and from then on the listed objects follow the holder, going off with it
    /// and on again with it.
    /// </summary>
    [Fact]
    public void InterlockEnableAndDisableFollowsItsObject()
    {
        GameObject a = null, b = null, holder = null;
        LoadScene("Interlock", () =>
        {
            a = UnityHost.SceneObject("A"); b = UnityHost.SceneObject("B");
            holder = UnityHost.SceneObject("Holder", typeof(InterlockEnableAndDisable));
            holder.GetComponent<InterlockEnableAndDisable>().obj = new[] { a, b };
            a.SetActive(false); b.SetActive(false);
        });
        Assert.True(a.activeSelf && b.activeSelf);
        holder.SetActive(false);
        Assert.False(a.activeSelf || b.activeSelf);
        holder.SetActive(true);
        Assert.True(a.activeSelf && b.activeSelf);
    }

    /// <summary>
    /// With noStartDisable set and a time of 500, read as milliseconds at 60 frames a second, the
    /// object should go off at about frame 30, so it is checked still on after 25 frames and off
    /// after 35 in total.
    /// </summary>
    [Fact]
    public void AutoDisableTurnsOffAfterItsTime()
    {
        // Set before the scene loads, since the frame counts below only bracket 500 at this rate.
        Application.targetFrameRate = 60;
        GameObject go = null;
        LoadScene("AutoDisable", () =>
        {
            go = UnityHost.SceneObject("Balloon", typeof(AutoDisable));
            AutoDisable d = go.GetComponent<AutoDisable>();
            d.noStartDisable = true;
            d.time = 500;
        });
        UnityHost.Frames(25);
        Assert.True(go.activeSelf);
        UnityHost.Frames(10);
        Assert.False(go.activeSelf);
    }

    /// <summary>
    /// The delays are in frames and pair with obj by index: First, with 0, is on as soon as the
    /// scene has loaded, and Second, with 10, only after ten more frames, when endDisable switches
    /// the component itself off.
    /// </summary>
    [Fact]
    public void ObjectActiveShowsEachObjectAfterItsDelay()
    {
        GameObject first = null, second = null, holder = null;
        LoadScene("ObjectActive", () =>
        {
            first = UnityHost.SceneObject("First"); second = UnityHost.SceneObject("Second");
            holder = UnityHost.SceneObject("Holder", typeof(ObjectActive));
            ObjectActive oa = holder.GetComponent<ObjectActive>();
            Set(oa, "obj", new[] { first, second });
            Set(oa, "delayframe", new[] { 0, 10 });
            oa.endDisable = true;
        });
        Assert.True(first.activeSelf);
        Assert.False(second.activeSelf);
        UnityHost.Frames(10);
        Assert.True(second.activeSelf);
        Assert.False(holder.GetComponent<ObjectActive>().enabled);
    }

    /// <summary>
    /// The sprite the image has at load is what the component restores; clearing it and cycling the
    /// object off and on must bring back that same instance, which Assert.Same checks by reference.
    /// </summary>
    [Fact]
    public void ImageResetOnEnableRestoresItsSprite()
    {
        GameObject go = null;
        LoadScene("ImageReset", () => go = UnityHost.SceneObject("Icon", typeof(ImageResetOnEnable)));
        Image image = go.GetComponent<Image>();
        Sprite original = image.sprite;
        Assert.NotNull(original);
        image.sprite = null;
        go.SetActive(false);
        go.SetActive(true);
        Assert.Same(original, image.sprite);
    }

    /// <summary>
    /// Overlay's objects are built only when it loads additively; two frames later the active scene
    /// is Overlay while Base's Background still exists, so the switch changes the active scene
    /// without unloading the other.
    /// </summary>
    [Fact]
    public void AwakeChangeSceneActiveMakesItsSceneActive()
    {
        UnityHost.RegisterScene("Overlay", () => UnityHost.SceneObject("Switch", typeof(AwakeChangeSceneActive)).GetComponent<AwakeChangeSceneActive>().name = "Overlay");
        LoadScene("Base", () => UnityHost.SceneObject("Background"));
        SceneManager.LoadScene("Overlay", LoadSceneMode.Additive);
        UnityHost.Frames(2);
        Assert.Equal("Overlay", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Background"));
    }

    [Fact]
    public void ChangeSceneLeavesTheOldSceneButKeepsDontDestroyOnLoadObjects()
    {
        UnityHost.RegisterScene("CharaList", () => UnityHost.SceneObject("List"));
        GameObject kept = null;
        LoadScene("Boot", () =>
        {
            UnityHost.SceneObject("Logo");
            kept = UnityHost.SceneObject("Header");
            Object.DontDestroyOnLoad(kept);
            UnityHost.SceneObject("Changer", typeof(ChangeScene));
        });
        // One frame after Boot loads, ChangeScene has moved to CharaList: Boot's Logo is gone and
        // CharaList's List is present.
        UnityHost.Frame();
        Assert.Equal("CharaList", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Logo"));
        Assert.NotNull(GameObject.Find("List"));
        // Assert.True on a UnityEngine.Object uses Unity's bool conversion, false once the object
        // is destroyed, so this checks that Header survived the change.
        Assert.True(kept);
    }

    /// <summary>Sets a component's serialized field, as the scene file would.</summary>
    static void Set(object c, string field, object value) { c.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, value); }
    /// <summary>
    /// Creates an object at the given path with a T added and returns that component, for tests
    /// that only need the component.
    /// </summary>
    static T Add<T>(string path) where T : Component { return UnityHost.SceneObject(path, typeof(T)).GetComponent<T>(); }
    /// <summary>
    /// The sprite covers the whole new w by h texture with its pivot at the bottom-left, so size
    /// checks read w and h straight back, as the Play button's 40 by 20 does.
    /// </summary>
    static Sprite Art(string name, int w, int h) { Sprite s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.zero); s.name = name; return s; }

    /// <summary>
    /// Every motion has time 500, 30 frames at 60 a second. After 15 frames the cursor, going from
    /// x -100 to 100, is near 0 and the popup, scaling from 1 to 2, near 1.5; after 35 all have
    /// reached their ends and endDisable has switched the cursor's mover off.
    /// </summary>
    [Fact]
    public void MotionsReachTheirEndsInTheirTime()
    {
        Application.targetFrameRate = 60;
        AutoMove move = null, slide = null; AutoScale scale = null; AutoAngle angle = null; GameObject shown = null, eye = null;
        LoadScene("Motion", () =>
        {
            move = Add<AutoMove>("Canvas/Cursor");
            move.transform.localPosition = new Vector3(-100, 0, 0);
            move.endposx = 100; move.endposy = 50; move.time = 500; move.endDisable = true; move.loopDelayTiming = 1;
            scale = Add<AutoScale>("Canvas/Popup");
            scale.endscalex = scale.endscaley = 2f; scale.time = 500;
            angle = Add<AutoAngle>("Canvas/Needle");
            angle.endanglez = 90; angle.time = 500;
            slide = Add<AutoMove>("Canvas/Banner");
            // noStartMove keeps the banner still until AutoMoveDisable sends it; Next starts off
            // and is turned on once the banner has finished and gone off.
            slide.noStartMove = true;
            shown = UnityHost.SceneObject("Canvas/Next");
            slide._disableOnObject = shown; shown.SetActive(false);
            eye = Add<LookAt>("Eye").gameObject;
            eye.GetComponent<LookAt>().target = UnityHost.SceneObject("Target").transform;
            // The eye stays at the origin and the target sits on the positive x axis, so once
            // LookAt has run the eye's forward vector is (1, 0, 0).
            GameObject.Find("Target").transform.position = new Vector3(10, 0, 0);
        });
        UnityHost.Frames(15);
        Assert.InRange(move.transform.localPosition.x, -10f, 10f);   // halfway
        Assert.InRange(scale.transform.localScale.x, 1.4f, 1.6f);
        UnityHost.Frames(20);
        Assert.Equal(new Vector3(100, 50, 0), move.transform.localPosition);
        Assert.False(move.enabled);
        Assert.Equal(new Vector3(2, 2, 1), scale.transform.localScale);
        // Compared to two places, since an angle read back from a rotation carries float error.
        Assert.Equal(90f, angle.transform.localEulerAngles.z, 2);
        Assert.Equal(1f, (eye.transform.rotation * Vector3.forward).x, 3);
        // a banner sent off to (300, 40): it slides there, goes off, and its follower shows
        slide.AutoMoveDisable(300, 40, 500);
        // 40 frames outlast the 30 that a time of 500 takes.
        UnityHost.Frames(40);
        Assert.False(slide.gameObject.activeSelf);
        Assert.True(shown.activeSelf);
        Assert.Equal(new Vector3(300, 40, 0), slide.transform.localPosition);
    }

    /// <summary>
    /// Window gains 0.1 alpha a frame, so 10 frames take it from 0 to 1, after which endDisable
    /// stops its motion; Hint loses 0.25 a frame from an Image's default alpha of 1 and is clear
    /// within 4. Body's group stays at 0 until its language images have loaded.
    /// </summary>
    [Fact]
    public void FadesReachTheirAlphaAndTheSceneShowsOnceItsLanguageImagesAreIn()
    {
        Directory.CreateDirectory(Path.Combine(dataFolder, "image"));
        // Only the title gets a file with the player's language suffix; this 64 by 32 PNG is what
        // gives the title its width of 64. No logo file is written, so the logo's load finds
        // nothing.
        File.WriteAllBytes(Path.Combine(dataFolder, "image", "title" + Config.GetLanguage() + ".png"), new Texture2D(64, 32).EncodeToPNG());
        CanvasGroup panel = null; Image hidden = null, title = null, logo = null; AlphaMotion show = null;
        LoadScene("Fade", () =>
        {
            show = Add<AlphaMotion>("Canvas/Window");
            panel = show.GetComponent<CanvasGroup>(); panel.alpha = 0f;
            show._canvasgroup = true; show.motiontype = 1; show.addalpha = 0.1f; show.endDisable = true;
            AlphaMotion hide = Add<AlphaMotion>("Canvas/Hint");
            hidden = hide.GetComponent<Image>();
            hide._image = true; hide.motiontype = 2; hide.addalpha = 0.25f;
            Add<CanvasGroupAutoLoadSceneAlpha>("Canvas/Body");
            title = Add<ChangeImageLanguageType>("Canvas/Body/Title").GetComponent<Image>();
            Set(title.GetComponent<ChangeImageLanguageType>(), "baseFileName", "title.png");
            logo = Add<ChangeImageLanguageType>("Canvas/Body/Logo").GetComponent<Image>();
            Set(logo.GetComponent<ChangeImageLanguageType>(), "baseFileName", "logo.png");
        });
        CanvasGroup body = GameObject.Find("Canvas/Body").GetComponent<CanvasGroup>();
        Assert.Equal(0f, body.alpha);
        UnityHost.Frames(15);
        Assert.Equal(1f, panel.alpha);
        Assert.False(show.enabled);
        Assert.Equal(0f, hidden.color.a);
        Assert.Equal(64f, title.rectTransform.sizeDelta.x);   // the title in the player's language came in
        Assert.False(ChangeImageLanguageType.isProcessing);    // though the logo has no image in that language
        Assert.Equal(1f, body.alpha);
    }

    [Fact]
    public void EffectsChangeSpritesPlayTheirSoundAndFollowTaps()
    {
        // Three sizes so each sprite check can tell them apart by width as well as by reference.
        Sprite a = Art("a", 10, 10), b = Art("b", 20, 20), copy = Art("copy", 30, 30);
        Image random = null, anim = null, copied = null; AutoOnEnablePlaySound sound = null;
        Application.targetFrameRate = 60;   // as FrameManager sets it for each scene: AudioManager's fades step by it
        LoadScene("Effects", () =>
        {
            random = Add<AutoOnEnableChangeSprite>("Canvas/Face").GetComponent<Image>();
            // With b as the only choice the random pick is certain, and the image takes b's native
            // 20 by 20 size.
            random.GetComponent<AutoOnEnableChangeSprite>().sprites = new[] { b };
            AutoSpriteChengeAnimation ac = Add<AutoSpriteChengeAnimation>("Canvas/Blink");
            Set(ac, "anim", new[] { a, b });
            // Each sprite shows for 5 frames: after 6 frames Blink is on b, and after 12 it has
            // cycled back to a.
            Set(ac, "animTimeFrame", new[] { 5, 5 });
            anim = ac.GetComponent<Image>(); anim.sprite = a;
            Image source = UnityHost.SceneObject("Canvas/Source", typeof(Image)).GetComponent<Image>(); source.sprite = copy;
            SpriteCopy sc = Add<SpriteCopy>("Canvas/Shadow");
            Set(sc, "copyImage", source);
            copied = sc.GetComponent<Image>();
            sound = Add<AutoOnEnablePlaySound>("Canvas/Chime");
            sound.audioFileName = "se_chime.ogg";
            Add<TapEffect>("TapEffect");
        });
        Assert.Same(b, random.sprite);
        Assert.Equal(20f, random.rectTransform.sizeDelta.x);
        Assert.Same(copy, copied.sprite);
        UnityHost.Frames(6);
        Assert.Same(b, anim.sprite);
        UnityHost.Frames(6);
        Assert.Same(a, anim.sprite);
        // The chime plays on the sound-effect channel at index 7; switching its object off stops
        // it within two frames.
        AudioSource channel = AudioManager.Instance.GetPlaySE()[7];
        Assert.True(channel.isPlaying);
        sound.gameObject.SetActive(false);
        UnityHost.Frames(2);
        Assert.False(channel.isPlaying);
        // a tap puts an effect where the finger is and plays its animation
        Input.mousePosition = new Vector3(1080, 1920, 0);
        Input.Press("Mouse0");
        UnityHost.Frame();
        Transform effect = GameObject.Find("TapEffect").transform.GetChild(0);
        Assert.True(effect.gameObject.activeSelf);
        // A tap at (1080, 1920), the screen's top-right, puts the effect at y 5 and x 5 × 1080 /
        // 1920 = 2.8125, the x scaled by the screen's width over its height.
        Assert.Equal(new Vector3(5 * 1080f / 1920f, 5, 0), effect.localPosition);
        Script_SpriteStudio_Root particle = effect.Find("particle").GetComponent<Script_SpriteStudio_Root>();
        // FunctionPlayEnd is set while the particle plays and null once it has played through, 40
        // frames later.
        Assert.NotNull(particle.FunctionPlayEnd);
        UnityHost.Frames(40);
        Assert.Null(particle.FunctionPlayEnd);   // played to its end
    }

    [Fact]
    public void LayoutHelpersFitTheScreen()
    {
        RectTransform canvas = null, full = null, corner = null; Text note = null; Transform wide = null; Camera cam = null;
        LoadScene("Layout", () =>
        {
            // A reference of 1080 by 1620, matched fully on height, on the host's 1080 by 1920
            // screen.
            CanvasScaler cs = UnityHost.SceneObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(AutoScreenMatch)).GetComponent<CanvasScaler>();
            cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize; cs.referenceResolution = new Vector2(1080, 1620); cs.matchWidthOrHeight = 1f;
            wide = UnityHost.SceneObject("Canvas/Board").transform;
            Set(cs.GetComponent<AutoScreenMatch>(), "targetObjects", new[] { wide.gameObject });
            canvas = (RectTransform)UnityHost.SceneObject("Overlay", typeof(Canvas), typeof(CanvasScaler), typeof(CanvasResolution)).transform;
            AutoDisplaySetRectTransformWH wh = Add<AutoDisplaySetRectTransformWH>("Overlay/Curtain");
            Set(wh, "Canvas", canvas.gameObject);
            full = (RectTransform)wh.transform;
            corner = (RectTransform)UnityHost.SceneObject("Canvas/CloseButton", typeof(Image)).transform;
            corner.anchorMin = corner.anchorMax = new Vector2(0, 1); corner.sizeDelta = new Vector2(200, 100);
            corner.gameObject.AddComponent<CommonRectTransformAdjust>().addX = 10;
            note = UnityHost.SceneObject("Canvas/Note", typeof(Text)).GetComponent<Text>();
            note.fontSize = 20; note.text = "one";
            note.gameObject.AddComponent<TextAdjustSizeScript>();
            cam = UnityHost.SceneObject("RenderCamera", typeof(Camera), typeof(CameraTargetTextureUnLoad)).GetComponent<Camera>();
            cam.targetTexture = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32);
        });
        // The board is narrowed by 1620 / 1920 = 0.84375, which 911 / 1080 matches to three
        // places.
        Assert.Equal(911f / 1080f, wide.localScale.x, 3);     // a screen taller than the design narrows the board
        Assert.Equal(new Vector2(1080, 1920), canvas.sizeDelta);
        Assert.Equal(new Vector2(1080, 1920), full.sizeDelta);
        // Anchored top-left, a 200 wide button sits at half its width, 100, plus addX 10, giving x
        // 110, and half its 100 height down, -50; widened to 300 it moves to 150 + 10 = 160 after
        // a frame.
        Assert.Equal(new Vector2(110, -50), corner.anchoredPosition);
        corner.sizeDelta = new Vector2(300, 100);
        note.text = "one\ntwo\nthree";
        UnityHost.Frame();
        Assert.Equal(new Vector2(160, -50), corner.anchoredPosition);
        // Three lines at font size 20 come to 72 in height, 24 a line.
        Assert.Equal(72f, note.rectTransform.sizeDelta.y, 3);
        // Destroying the camera's object leaves it with no target texture a frame later.
        Object.Destroy(cam.gameObject);
        UnityHost.Frame();
        Assert.Null(cam.targetTexture);
    }

    [Fact]
    public void ButtonHelpersDoTheirOneThing()
    {
        Button[] tabs = null; Image mark = null, sized = null, cleared = null; GameObject menu = null, list = null; Text label = null; Font font = new Font();
        UnityHost.RegisterScene("Gallery", () => UnityHost.SceneObject("Album"));
        LoadScene("Buttons", () =>
        {
            ButtonAutoInteractable group = Add<ButtonAutoInteractable>("Canvas/Tabs");
            tabs = new[] { Add<Button>("Canvas/Tabs/Tab1"), Add<Button>("Canvas/Tabs/Tab2") };
            foreach (Button t in tabs) { Button b = t; b.onClick.AddListener(() => group.AutoInteractable(b)); }
            Set(group, "buttons", tabs);
            tabs[0].gameObject.AddComponent<ButtonInteractableColorTintChildImage>();
            mark = UnityHost.SceneObject("Canvas/Tabs/Tab1/Mark", typeof(Image)).GetComponent<Image>();
            sized = Add<AutoSetNativeSizeButtonEvent>("Canvas/Play").gameObject.AddComponent<Image>();
            sized.sprite = Art("play", 40, 20);
            menu = UnityHost.SceneObject("Canvas/Menu");
            CommonObjectOnOff onoff = Add<CommonObjectOnOff>("Canvas/MenuButton");
            // The menu starts on, so one click through ObjectOnOff turns it off.
            onoff.GetComponent<Button>().onClick.AddListener(() => onoff.ObjectOnOff(menu));
            SceneChangeTab tab = Add<SceneChangeTab>("Canvas/GalleryTab");
            tab.GetComponent<Button>().onClick.AddListener(() => tab.ChangeScene("Gallery"));
            Add<EditorAutoChangeFont>("Canvas/Texts").font = font;
            label = UnityHost.SceneObject("Canvas/Texts/Label", typeof(Text)).GetComponent<Text>();
            list = Add<OnDisableChildObjectDestroy>("Canvas/List").gameObject;
            UnityHost.SceneObject("Canvas/List/Row");
            Add<OnDestroyImageDestroyFindChild>("Canvas/Icons");
            cleared = UnityHost.SceneObject("Canvas/Icons/Icon", typeof(Image)).GetComponent<Image>();
            cleared.sprite = Art("icon", 8, 8);
            Add<ScreenCapture>("Shot").Filename = Path.Combine(dataFolder, "shot.png");
        });
        // One frame lets EditorAutoChangeFont put its font on the texts under Texts, Label
        // included.
        UnityHost.Frame();
        Assert.Same(font, label.font);
        Click("Tab1");
        UnityHost.Frame();
        // A clicked tab becomes the group's one non-interactable button and the other stays
        // interactable.
        Assert.False(tabs[0].interactable);
        Assert.True(tabs[1].interactable);
        Assert.Equal(tabs[0].colors.disabledColor, mark.color);   // the tab's icon greys with it
        Click("Play");
        Assert.Equal(new Vector2(40, 20), sized.rectTransform.sizeDelta);
        Click("MenuButton");
        Assert.False(menu.activeSelf);
        // Deactivating List destroys its Row, and destroying Icons clears Icon's sprite on the
        // way; both are checked after a single frame.
        list.SetActive(false);
        Object.Destroy(GameObject.Find("Canvas/Icons"));
        UnityHost.Frame();
        Assert.Equal(0, list.transform.childCount);
        Assert.Null(cleared.sprite);
        UnityHost.Frames(15);
        Assert.True(File.Exists(Path.Combine(dataFolder, "shot.png")));   // the screenshot, taken once the scene had settled
        Assert.Empty(GameObject.Find("Shot").GetComponents<ScreenCapture>());   // and it took itself off
        // Gallery was registered at the test's start; a frame after the click it is the active
        // scene.
        Click("GalleryTab");
        UnityHost.Frame();
        Assert.Equal("Gallery", SceneManager.GetActiveScene().name);
    }
}
