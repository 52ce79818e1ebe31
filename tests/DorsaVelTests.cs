/*
 * Tests the DorsaVel core: how the root fits the screen, how widgets are created, anchored,
 * parented and destroyed, how modules are sized on creation, pointer, update, timer and
 * penetrating events, colour and material effects, and tweens. Every test starts from Root, which
 * starts the host at a screen size, installs a GameOperator as DorsaVelManager.Operator and
 * instantiates the root module, so that widget factories and module loading work afterwards.
 * Pointer does the input module's part, a raycast at the widget's screen position with the event
 * run on the first hit, so occlusion and penetration behave as they do in play. Time moves through
 * EnginePlayer.Run steps.
 */
using System.Collections.Generic;
using DG.Tweening;
using DorsaVel;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DorsaVelTests
{
    /// <summary>The game's start: its operator, then the root.</summary>
    public static DorsaVelCanvas Root(int width = 1440, int height = 720)
    {
        Host.Start(width, height);
        // The operator must be set before the root module is instantiated, because the module is
        // loaded through it.
        DorsaVelManager.Operator = new GameOperator();
        Object.Instantiate(DorsaVelManager.Operator.LoadGuiMoudle("DorsaVelRoot"));
        return DorsaVelManager.GuiRoot.RootCanvas;
    }

    /// <summary>The input module's part: an event on the topmost graphic at the widget.</summary>
    public static void Pointer<T>(DorsaVelRect widget, ExecuteEvents.EventFunction<T> function, Vector2 delta = default(Vector2)) where T : IEventSystemHandler
    {
        PointerEventData data = new PointerEventData(EventSystem.current) { position = widget.ScreenPos, delta = delta };
        List<RaycastResult> hits = new List<RaycastResult>();
        // RaycastAll sorts its results, so hits[0] is the topmost graphic at that point.
        EventSystem.current.RaycastAll(data, hits);
        ExecuteEvents.Execute(hits[0].gameObject, data, function);
    }

    [Theory]
    [InlineData(1440, 720, 1440, 720)]
    [InlineData(1024, 768, 1280, 960)]
    public void RootFitsTheScreen(int width, int height, float rootWidth, float rootHeight)
    {
        // A 1440 by 720 screen keeps its size, while 1024 by 768 is scaled by 1280/1024 = 1.25 to
        // 1280 by 960; the camera's orthographic size is half the root height, and SetNativeSize
        // adds 2 to that height.
        DorsaVelCanvas root = Root(width, height);

        Assert.Equal(rootWidth, root.SizeDelta.x, 0.01);
        Assert.Equal(rootHeight, root.SizeDelta.y, 0.01);
        Assert.Equal(rootHeight / 2, DorsaVelRoot.Inst.Camera.orthographicSize, 0.01);
        root.SetNativeSize();
        Assert.Equal(rootHeight + 2, root.SizeDelta.y, 0.01);
    }

    [Fact]
    public void WidgetsAreCreatedPlacedAndDestroyed()
    {
        DorsaVelCanvas root = Root();
        DorsaVelImage image = DorsaVelManager.CreateImage(root, "Icon");
        DorsaVelText text = DorsaVelManager.CreateText(root, "Label");
        Assert.Equal("Icon", image.Name);
        Assert.Same(root.CachedTran, image.CachedTran.parent);
        Assert.Same(DorsaVelManager.DefaultFont, text.Font);

        image.AnchorMin = new Vector2(0, 0);
        // SpriteNameAutoScale loads Icon/star and sizes the image to the sprite's 64 by 64.
        image.SpriteNameAutoScale = "star";
        Assert.Equal("Icon/star", image.Sprite.name);
        Assert.Equal(new Vector2(64, 64), image.SizeDelta);
        Assert.Equal(Vector2.zero, image.AnchorMax);
        // An unknown sprite name clears the sprite and reads back as an empty name.
        image.SpriteName = "no_such_icon";
        Assert.Null(image.Sprite);
        Assert.Equal("", image.SpriteName);

        // On the 1440 by 720 root the top-right anchor is at (720, 360), so the offset (-10, -20)
        // puts the pivot at (710, 340); with a bottom-left pivot the local rect starts at (0, 0).
        image.SetAnchor(DorsaVelManager.AnchorType.TopRight);
        image.SetPivot(DorsaVelManager.AnchorType.BottomLeft);
        image.LocalPosition = new Vector2(-10, -20);
        Assert.Equal(new Vector3(710, 340, 0), image.CachedTran.localPosition);
        Assert.Equal(new Rect(0, 0, 64, 64), image.Rect);
        // Moving the anchor to the bottom centre keeps the (-10, -20) offset, giving (0 - 10, -360
        // - 20) = (-10, -380).
        image.SetAnchor(DorsaVelManager.AnchorType.Bottom);
        image.SetPivot(DorsaVelManager.AnchorType.Center);
        Assert.Equal(new Vector3(-10, -380, 0), image.CachedTran.localPosition);

        // SetFullSize(20) adds 20 on each axis of the root size, giving 1460 by 740.
        image.SetFullSize(20);
        Assert.Equal(new Vector2(1460, 740), image.SizeDelta);
        image.Parent = text;
        Assert.Same(text.CachedTran, image.CachedTran.parent);
        Assert.Same(text, image.Parent);
        image.SetParent(root.CachedTran);
        Assert.Same(root, image.Parent);
        // Setting Parent to null detaches the image; assigning the root again brings the root back
        // to two children, the image and the text.
        image.Parent = null;
        Assert.Null(image.Parent);
        image.Parent = root;
        Assert.NotNull(text.AddHorizontalOrVerticalLayoutGroup());
        Assert.Equal(2, root.CachedTran.childCount);

        image.Destroy();
        // After Destroy the widget compares equal to null.
        Assert.True(image == null);
        root.DestroyChildren();
        Assert.Equal(0, root.CachedTran.childCount);
    }

    [Theory]
    [InlineData(1300, 700, 1460, 700)]
    [InlineData(1279.5f, 720, 1440, 720)]
    [InlineData(1000, 800, 1000, 800)]
    public void ModulesStretchToTheRootOnInit(float authoredWidth, float authoredHeight, float width, float height)
    {
        DorsaVelCanvas root = Root();
        // The DorsaVelImage prefab is shared, so its authored size is changed for each case and
        // restored in finally for the other tests.
        RectTransform module = DorsaVelManager.Operator.LoadGuiMoudle("DorsaVelImage").GetComponent<RectTransform>();
        Vector2 authored = module.sizeDelta;
        module.sizeDelta = new Vector2(authoredWidth, authoredHeight);
        try
        {
            // A 1300-wide module grows by 160 to 1460, a 1279.5-wide one becomes the root's 1440,
            // and a 1000 by 800 one keeps its size; the height never changes.
            Assert.Equal(new Vector2(width, height), DorsaVelManager.CreateImage(root, "Panel").SizeDelta);
        }
        finally
        {
            module.sizeDelta = authored;
        }
    }

    [Fact]
    public void PointerEventsReachTheirHandlers()
    {
        DorsaVelCanvas root = Root();
        DorsaVelImage image = DorsaVelManager.CreateImage(root, "Button");
        List<string> calls = new List<string>();
        // Each handler records its argument; press adds the data's IsPress, drag its Delta, and
        // button the widget's x scale at that moment.
        image.AddOnPress((w, arg, data) => calls.Add(arg + ":" + ((DorsaVelPressData)data).IsPress), "press");
        image.AddOnClick((w, arg, data) => calls.Add(arg + ""), "click");
        image.AddOnButton((w, arg, data) => calls.Add(arg + ":" + w.LocalScale.x), "button");
        image.AddOnDrag((w, arg, data) => calls.Add(arg + ":" + ((DorsaVelDragData)data).Delta), "drag");

        // Pointer down shrinks the widget to 0.9 and pointer up restores 1; the button callback
        // runs after the release and before the click handler, so it sees scale 1.
        Pointer(image, ExecuteEvents.pointerDownHandler);
        Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), image.LocalScale);
        Pointer(image, ExecuteEvents.pointerUpHandler);
        Assert.Equal(Vector3.one, image.LocalScale);
        Pointer(image, ExecuteEvents.pointerClickHandler);
        Pointer(image, ExecuteEvents.dragHandler, new Vector2(3, 4));
        // A nested canvas holding a widget at (300, 200) checks that raycasts reach graphics
        // inside it.
        DorsaVelCanvas panel = Object.Instantiate(DorsaVelManager.Operator.LoadGuiMoudle("DorsaVelCanvas")).GetComponent<DorsaVelCanvas>();
        panel.SetParent(root.CachedTran);
        DorsaVelImage inner = DorsaVelManager.CreateImage(panel, "Inner");
        inner.LocalPosition = new Vector2(300, 200);
        inner.AddOnClick((w, arg, data) => calls.Add(arg + ""), "panel");
        Pointer(inner, ExecuteEvents.pointerClickHandler);

        Assert.Equal(new[] { "press:True", "press:False", "button:1", "click", "drag:(3, 4)", "panel" }, calls);
    }

    [Fact]
    public void UpdateAndTimeHandlersAnswerTime()
    {
        DorsaVelCanvas root = Root();
        DorsaVelImage image = DorsaVelManager.CreateImage(root, "Clock");
        int ticks = 0;
        int timeouts = 0;
        // Ticks every 0.5 and times out once after 0.25. The counts fit steps of 1/60 s: 14 steps
        // (0.233 s) fall short of 0.25, 16 steps (0.267 s) pass it, and 66 steps (1.1 s) give
        // ticks at 0.5 and 1.0.
        image.AddOnUpdate((w, arg, data) => ticks++, null, 0.5f);
        DorsaVelEvent timer = image.AddOnTime((w, arg, data) => timeouts++, null, 0.25f);

        EnginePlayer.Run(14);
        Assert.Equal(0, timeouts);
        EnginePlayer.Run(2);
        Assert.Equal(1, timeouts);
        // A timer that has fired is disabled and does not fire again.
        Assert.False(timer.Enabled);
        EnginePlayer.Run(50);
        Assert.Equal(2, ticks);
        Assert.Equal(1, timeouts);
    }

    [Fact]
    public void PenetratingEventsReachTheObjectsBeneath()
    {
        DorsaVelCanvas root = Root();
        List<string> calls = new List<string>();
        DorsaVelImage bottom = DorsaVelManager.CreateImage(root, "Bottom");
        DorsaVelImage middle = DorsaVelManager.CreateImage(root, "Middle");
        DorsaVelImage top = DorsaVelManager.CreateImage(root, "Top");
        foreach (DorsaVelImage image in new[] { bottom, middle, top })
        {
            image.AddOnClick((w, arg, data) => calls.Add(w.Name));
        }

        // Depth 0 reaches only Top, depth 1 also reaches Middle, and depth 2 reaches Middle and
        // Bottom; as the expected list shows, the widgets beneath are called before Top, nearest
        // first.
        Pointer(top, ExecuteEvents.pointerClickHandler);
        top.EventPenetrateDepth = 1;
        Pointer(top, ExecuteEvents.pointerClickHandler);
        top.EventPenetrateDepth = 2;
        Pointer(top, ExecuteEvents.pointerClickHandler);

        Assert.Equal(new[] { "Top", "Middle", "Top", "Middle", "Bottom", "Top" }, calls);
    }

    [Fact]
    public void GraphicsTakeColourGrayAndHoles()
    {
        DorsaVelCanvas root = Root();
        DorsaVelImage image = DorsaVelManager.CreateImage(root, "Look");
        image.LocalPosition = new Vector2(100, 50);
        image.Color = new Color(1, 0, 0, 1);
        // Alpha changes only the alpha, so the red is kept.
        image.Alpha = 0.5f;
        Assert.Equal(new Color(1, 0, 0, 0.5f), image.Color);

        // SetGray assigns the shared GrayMaterial and writes the level into its _GrayScale;
        // turning IsGray off switches back to a different material.
        image.SetGray(0.3f);
        Assert.Same(DorsaVelManager.GrayMaterial, image.Material);
        Assert.Equal(0.3f, DorsaVelManager.GrayMaterial.GetFloat("_GrayScale"));
        image.IsGray = false;
        Assert.NotSame(DorsaVelManager.GrayMaterial, image.Material);

        // The round hole's _Center is the widget position plus the offset, (100 + 10, 50 + 10) =
        // (110, 60), and the 40 goes into _Silder.
        image.SetHole(new Vector2(10, 10), 40f);
        Assert.Same(DorsaVelManager.HoleMaterial, image.Material);
        Vector4 center = image.Material.GetVector("_Center");
        Assert.Equal(110, center.x, 3);
        Assert.Equal(60, center.y, 3);
        Assert.Equal(40f, image.Material.GetFloat("_Silder"));
        // Passing a size instead of a radius selects the rectangle hole material, with the width
        // in _Size.x.
        image.SetHole(Vector2.zero, new Vector2(30, 20));
        Assert.Same(DorsaVelManager.HoleRectMaterial, image.Material);
        Assert.Equal(30, image.Material.GetVector("_Size").x);
    }

    [Fact]
    public void TweensMoveTheWidgetAndStopOnKill()
    {
        DorsaVelCanvas root = Root();
        DorsaVelImage image = DorsaVelManager.CreateImage(root, "Mover");
        int finished = 0;
        // After 60 steps PopIn ends at (200, 100) with scale 1.5 and calls back once.
        image.Tweener("PopIn", () => finished++);
        EnginePlayer.Run(60);
        Assert.Equal(new Vector2(200, 100), image.LocalPosition);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1), image.LocalScale);
        Assert.Equal(1, finished);

        image.Tweener("PopIn", () => finished++);
        image.DOSizeDelta(new Vector2(10, 10), 1f).SetEase(Ease.Linear);
        EnginePlayer.Run(6);
        // DOKill on the widget kills both the PopIn and the size tweens and returns 2; the size
        // then freezes and PopIn's callback is never called.
        Assert.Equal(2, image.DOKill());
        Vector2 size = image.SizeDelta;
        EnginePlayer.Run(60);
        Assert.Equal(size, image.SizeDelta);
        Assert.Equal(1, finished);

        image.DOAnchorPos(Vector2.zero, 0.5f);
        EnginePlayer.Run(6);
        // DOPause returns 1 for the one running tween and holds the position; DOPlay resumes it
        // until it reaches zero.
        Assert.Equal(1, image.DOPause());
        Vector2 paused = image.LocalPosition;
        EnginePlayer.Run(30);
        Assert.Equal(paused, image.LocalPosition);
        image.DOPlay();
        EnginePlayer.Run(30);
        Assert.Equal(Vector2.zero, image.LocalPosition);
    }
}
