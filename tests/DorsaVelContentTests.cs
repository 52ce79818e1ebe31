/*
 * Tests the DorsaVel content widgets, each on a fresh root from DorsaVelTests.Root: rich text
 * layout and tags, frame sprite animation, the actor template pool, actors and effects, nested
 * scroll views, the wrapped Unity controls, and the TextSpacing and TextRich mesh modifiers.
 * Widgets come either from DorsaVelManager factory calls or from Module, which instantiates a
 * prefab that the operator's LoadGuiMoudle returns and parents it. Layout turns a rich text's
 * direct children into one string, so a whole placement can be checked with one comparison.
 * Time-driven behaviour is advanced through EnginePlayer.Run steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorsaVel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.LGui;
using UnityEngine.UI;
using Xunit;

public class DorsaVelContentTests
{
    /// <summary>
    /// Instantiates a copy of the module prefab, takes the component T from the copy's root and
    /// parents it under the given widget's transform.
    /// </summary>
    static T Module<T>(DorsaVelRect parent, string moudle) where T : DorsaVelRect
    {
        T widget = Object.Instantiate(DorsaVelManager.Operator.LoadGuiMoudle(moudle)).GetComponent<T>();
        widget.SetParent(parent.CachedTran);
        return widget;
    }

    /// <summary>
    /// Builds a rich text on a fresh root: sets the wrap width first, then calls Init with 18 and
    /// the text, and the tests read its layout right after.
    /// </summary>
    static DorsaVelImageText Rich(float width, string text)
    {
        DorsaVelImageText rich = Module<DorsaVelImageText>(DorsaVelTests.Root(), "DorsaVelImageText");
        rich.Width = width;
        rich.Init(18, text);
        return rich;
    }

    /// <summary>
    /// Lists each direct child as its text, or as sprite name and size for an image, followed by @
    /// and its local position, joined in hierarchy order.
    /// </summary>
    static string Layout(DorsaVelImageText rich)
    {
        List<string> pieces = new List<string>();
        foreach (DorsaVelRect child in rich.CachedObj.GetComponentsInChildren<DorsaVelRect>(true))
        {
            // GetComponentsInChildren also returns the rich text itself and deeper objects such as
            // underline images, so only direct children are kept.
            if (child.CachedTran.parent == rich.CachedTran)
            {
                DorsaVelText text = child as DorsaVelText;
                // A child that is not a DorsaVelText is taken as a DorsaVelImage, the inline
                // sprite piece; its entry reads like coin:(32, 32).
                string content = text != null ? text.Text : ((DorsaVelImage)child).SpriteName + ":" + child.SizeDelta;
                pieces.Add(content + "@" + child.LocalPosition);
            }
        }
        return string.Join(" | ", pieces);
    }

    [Fact]
    public void RichTextWrapsPlainAndStyledTextAtItsWidth()
    {
        // At width 100, Hello, bold and the space fill the first line and world wraps 22 lower, so
        // the block is 100 by 44; styled pieces keep their tags in their text.
        DorsaVelImageText rich = Rich(100, "Hello <b>bold</b> <i>world</i>");

        Assert.Equal("Hello @(0, 0) | <b>bold</b>@(55, 0) |  @(92, 0) | <i>world</i>@(0, -22)", Layout(rich));
        Assert.Equal(new Vector2(100, 44), rich.SizeDelta);

        rich.Text = "Hi\nyou";
        Assert.Equal("Hi@(0, 0) | you@(0, -22)", Layout(rich));
        Assert.Equal(new Vector2(100, 44), rich.SizeDelta);
        // Two lines keep the full width of 100 and twice the 22 line height, while a single line
        // shrinks the block to its content, 18 by 22.
        rich.Text = "Hi";
        Assert.Equal(new Vector2(18, 22), rich.SizeDelta);
    }

    [Theory]
    [InlineData("</b>plain <b>x</b>")]
    [InlineData("<color=#f00>red</color>")]
    [InlineData("<color=#f00>red")]
    public void TextThatIsNoTagOrClosesFirstStaysPlain(string text)
    {
        // A leading closing tag, an unclosed colour tag and a complete colour tag each come out as
        // one piece holding the input unchanged at the origin.
        Assert.Equal(text + "@(0, 0)", Layout(Rich(300, text)));
    }

    [Fact]
    public void RichTextDrawsLinesSizesAndColours()
    {
        DorsaVelImageText rich = Rich(400, "<u>under</u> <s>gone</s><size=30>big</size><color=#ff000080>red</color>");
        DorsaVelText[] texts = rich.CachedObj.GetComponentsInChildren<DorsaVelText>();
        // The underline is the first image under the first text piece, and the strike line the
        // first image under the third.
        DorsaVelImage underline = texts[0].CachedObj.GetComponentsInChildren<DorsaVelImage>()[0];
        DorsaVelImage strike = texts[2].CachedObj.GetComponentsInChildren<DorsaVelImage>()[0];

        Assert.Equal("underline", underline.SpriteName);
        // The underline is as wide as its 45-wide piece and sits 11 below its centre, half of the
        // 22 line height; the strike line runs through its piece's centre.
        Assert.Equal(new Vector2(45, 2.2f), underline.SizeDelta);
        Assert.Equal(new Vector2(0, -11), underline.LocalPosition);
        Assert.Equal(new Vector2(36, 2.2f), strike.SizeDelta);
        Assert.Equal(Vector2.zero, strike.LocalPosition);
        Assert.Equal(30, texts[3].FontSize);
        // #ff000080 gives alpha 0x80, that is 128/255, while big, which has only a size tag, stays
        // white.
        Assert.Equal(new Color(1, 0, 0, 128 / 255f), texts[4].Color);
        Assert.Equal(Color.white, texts[3].Color);

        rich = Rich(400, "<size=30>big > x</size> <b><u>bold</u></b>");
        Assert.Equal("big > x@(0, 0) |  @(106, 0) | <b>bold</b>@(116, 0)", Layout(rich));
        Assert.Equal(new Vector2(150, 36), rich.SizeDelta);
        texts = rich.CachedObj.GetComponentsInChildren<DorsaVelText>();
        Assert.Equal(new Vector2(36, 2.2f), texts[2].CachedObj.GetComponentsInChildren<DorsaVelImage>()[0].SizeDelta);
    }

    [Fact]
    public void RichTextEventsAndImagesAreFoundByName()
    {
        DorsaVelImageText rich = Rich(120, "<event=buy>Buy <sp>coin</sp> now please</event>");

        Assert.Equal("Buy @(0, 0) | coin:(32, 32)@(37, 0) |  now @(69, 0) | please@(0, -32)", Layout(rich));
        // Get returns all four graphics inside the event tag in layout order, three text pieces
        // and the sprite; pieces[2] is the 45 by 22 text now, and a name with no tag gives null.
        List<DorsaVelGraphic> pieces = rich.Get("buy");
        Assert.Equal(4, pieces.Count);
        Assert.Equal(new Vector2(45, 22), pieces[2].SizeDelta);
        Assert.Null(rich.Get("sell"));
        Assert.Equal(new Vector2(120, 54), rich.SizeDelta);
    }

    [Fact]
    public void FrameSpritesStepLoopAndSkipEmptyNames()
    {
        DorsaVelImage image = DorsaVelManager.CreateImage(DorsaVelTests.Root(), "Walker");
        DorsaVelFrameSprite frames = image.CachedObj.AddComponent<DorsaVelFrameSprite>();
        frames.Set(new[] { "walk_1", "", "walk_2" }, 0.1f);
        List<string> shown = new List<string>();
        for (int i = 0; i < 28; i++)
        {
            EnginePlayer.Run(1);
            shown.Add(image.SpriteName);
        }

        // The empty name in the middle slot is never shown: the distinct names alternate walk_1
        // and walk_2 and loop, with the switch falling between samples 7 and 8.
        Assert.Equal(new[] { "walk_1", "walk_2", "walk_1", "walk_2" }, shown.Where((s, i) => i == 0 || shown[i - 1] != s));
        Assert.Equal("walk_1", shown[7]);
        Assert.Equal("walk_2", shown[8]);
        frames.Set(new[] { "coin", "star", "walk_1", "walk_2" }, 0.1f);
        // Steps, at most 30 times per name, until star and then walk_1 are shown, so the next Set
        // starts while walk_1 is on screen.
        foreach (string name in new[] { "star", "walk_1" })
        {
            for (int i = 0; i < 30 && image.SpriteName != name; i++)
            {
                EnginePlayer.Run(1);
            }
        }
        frames.Set(new[] { "coin", "star" }, 0.1f);
        shown.Clear();
        for (int i = 0; i < 24; i++)
        {
            EnginePlayer.Run(1);
            shown.Add(image.SpriteName);
        }
        // After the two-name Set, walk_1 stays up at first, and then the new list loops coin,
        // star, coin.
        Assert.Equal(new[] { "walk_1", "coin", "star", "coin" }, shown.Where((s, i) => i == 0 || shown[i - 1] != s));
    }

    /// <summary>
    /// Reads ActorPool's private m_Cached dictionary through Peek; its keys are the template names.
    /// </summary>
    static IDictionary Cached { get { return Peek.Field<IDictionary>(typeof(ActorPool), "m_Cached"); } }

    [Fact]
    public void ActorPoolLoadsTemplatesOnceAndEvictsTheOldest()
    {
        DorsaVelTests.Root();
        // Root sets up the host and operator; Clean empties whatever cache earlier tests left.
        ActorPool.Clean();
        GameObject first = ActorPool.Pop("Hero", true);
        GameObject second = ActorPool.Pop("Hero", true);
        Transform templates = Peek.Field<Transform>(typeof(ActorPool), "m_CachedRoot");
        Assert.Equal("Hero", second.name);
        Assert.NotSame(first, second);
        // Two pops of Hero load one template: the template root holds a single Animator, while
        // each pop returns a new instance named Hero.
        Assert.Single(templates.gameObject.GetComponentsInChildren<Animator>(true));
        Assert.Null(ActorPool.Pop("Nobody"));

        // Each rock is popped one step after the previous one, so their ages differ; popping Rock1
        // again after the last step renews it.
        for (int i = 1; i <= 10; i++)
        {
            EnginePlayer.Run(1);
            ActorPool.Pop("Rock" + i);
        }
        EnginePlayer.Run(1);
        ActorPool.Pop("Rock1");
        ActorPool.Pop("Spark");
        // Twelve names were popped, and CheckClear brings the cache down to 10 by dropping Rock2
        // and Rock3, the oldest rocks, while Hero and the renewed Rock1 stay.
        ActorPool.CheckClear();

        Assert.Equal(10, Cached.Count);
        Assert.True(Cached.Contains("Hero") && Cached.Contains("Rock1"));
        Assert.False(Cached.Contains("Rock2") || Cached.Contains("Rock3"));
        // Clean empties the cache and also destroys the template objects under the template root.
        ActorPool.Clean();
        Assert.Empty(Cached);
        Assert.Equal(0, templates.childCount);
    }

    [Fact]
    public void ActorsPlayCallBackAndStretchEffects()
    {
        DorsaVelCanvas root = DorsaVelTests.Root();
        // The sorting layer and order are set before the actor loads; the actor's SpriteRenderer
        // is then expected to carry UI and 5.
        root.SortingLayerName = "UI";
        root.SortingOrder = 5;
        DorsaVelActor actor = Module<DorsaVelActor>(root, "DorsaVelActor");
        actor.LoadActor("Hero");
        actor.Play("Attack");
        List<string> keys = new List<string>();
        // The callback is registered after Play, and a key raised through AnimationCall on the
        // animator's object reaches it.
        actor.RegistAnimCall(keys.Add);
        actor.Animator.GetComponent<AnimationCall>().OnAnimationCall("hit");

        Assert.Equal("Attack", actor.CurState);
        Assert.Equal("Attack", actor.Animator.CurrentState);
        Assert.Equal(new[] { "hit" }, keys);
        Assert.Equal(new Vector3(100, 100, 100), actor.Animator.transform.localScale);
        SpriteRenderer sprite = actor.Animator.GetComponent<SpriteRenderer>();
        Assert.Equal("UI", sprite.sortingLayerName);
        Assert.Equal(5, sprite.sortingOrder);

        // LoadEffect with 4 gives the first system a duration of 2, a start delay of 1 and a
        // lifetime of 3, and the second a lifetime of 2; the second is playing and its renderer
        // takes the canvas order 5.
        actor.LoadEffect("Spark", 4f);
        ParticleSystem[] systems = actor.Effect.GetComponentsInChildren<ParticleSystem>(true);
        Assert.True(actor.Effect.gameObject.activeInHierarchy);
        Assert.Equal(new[] { 2f, 1f, 3f }, new[] { systems[0].main.duration, systems[0].main.startDelayMultiplier, systems[0].main.startLifetimeMultiplier });
        Assert.Equal(2f, systems[1].main.startLifetimeMultiplier);
        Assert.True(systems[1].isPlaying);
        Assert.Equal(5, systems[1].GetComponent<Renderer>().sortingOrder);
    }

    /// <summary>
    /// Sends begin, drag and end with a single delta straight to the view's object, without a
    /// raycast, so the event reaches exactly the view that is passed.
    /// </summary>
    static void Drag(DorsaVelRect view, Vector2 delta)
    {
        PointerEventData data = new PointerEventData(EventSystem.current) { delta = delta };
        ExecuteEvents.Execute(view.CachedObj, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(view.CachedObj, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(view.CachedObj, data, ExecuteEvents.endDragHandler);
    }

    [Fact]
    public void NestedScrollViewsHandCrossAxisDragsToTheirParent()
    {
        DorsaVelCanvas root = DorsaVelTests.Root();
        DorsaVelScrollView outer = Module<DorsaVelScrollView>(root, "DorsaVelScrollView");
        DorsaVelScrollView inner = Module<DorsaVelScrollView>(outer.ContentWidget, "DorsaVelScrollView");
        inner.Horizontal = true;
        inner.Vertical = false;
        // Called once the inner view's axes are final; the drags below show how it hands over
        // drags.
        outer.RefreshChildDragToView();

        // A purely vertical drag on the horizontal-only inner view moves the outer content by 30
        // and leaves the inner content still.
        Drag(inner, new Vector2(0, 30));
        Assert.Equal(new Vector2(0, 30), outer.ContentWidget.LocalPosition);
        Assert.Equal(Vector2.zero, inner.ContentWidget.LocalPosition);
        // A mostly horizontal drag moves the inner content by -20 on x only; the outer content
        // stays at 30, since the next drag ends at 30 + 10 = 40.
        Drag(inner, new Vector2(-20, 5));
        Assert.Equal(new Vector2(-20, 0), inner.ContentWidget.LocalPosition);
        Drag(outer, new Vector2(40, 10));
        // The outer view moves only along y, so the 40 on x is dropped.
        Assert.Equal(new Vector2(0, 40), outer.ContentWidget.LocalPosition);
    }

    [Fact]
    public void WrappedControlsForwardToTheirComponents()
    {
        DorsaVelCanvas root = DorsaVelTests.Root();
        DorsaVelSlider slider = Module<DorsaVelSlider>(root, "DorsaVelSlider");
        List<float> values = new List<float>();
        slider.OnValueChanged.AddListener(values.Add);
        // With a maximum of 10 and whole numbers, 3.6 rounds to 4, normalized 4/10 = 0.4, and the
        // listener sees only that one value.
        slider.MaxValue = 10;
        slider.WholeNumbers = true;
        slider.Value = 3.6f;
        Assert.Equal(0.4f, slider.NormalizedValue);
        Assert.Equal(new[] { 4f }, values);
        Assert.NotNull(slider.FillWidget);

        DorsaVelScrollbar bar = Module<DorsaVelScrollbar>(root, "DorsaVelScrollbar");
        // Five steps allow 0, 0.25, 0.5, 0.75 and 1, so 0.3 snaps to 0.25.
        bar.NumberOfSteps = 5;
        bar.Value = 0.3f;
        Assert.Equal(0.25f, bar.Value);

        DorsaVelInput input = Module<DorsaVelInput>(root, "DorsaVelInput");
        // A limit of 4 trims hello to hell, and the placeholder's Text is disabled once there is
        // text.
        input.CharacterLimit = 4;
        input.Text = "hello";
        Assert.Equal("hell", input.TextWidget.Text);
        Assert.False(input.PlaceholderWidget.CachedObj.GetComponent<Text>().enabled);

        DorsaVelCanvas canvas = Module<DorsaVelCanvas>(root, "DorsaVelCanvas");
        // A second AddCanvasGroup call returns the existing group rather than adding another.
        Assert.Same(canvas.AddCanvasGroup(), canvas.AddCanvasGroup());
        Assert.Single(canvas.CachedObj.GetComponentsInChildren<CanvasGroup>());
        canvas.SortingOrder = 3;
        Assert.Equal(3, canvas.CachedObj.GetComponent<Canvas>().sortingOrder);
        // With no argument, SetFullSize gives 1442 by 722, 2 more than the 1440 by 720 root on
        // each axis.
        canvas.SetFullSize();
        Assert.Equal(new Vector2(1442, 722), canvas.SizeDelta);

        DorsaVelTexture texture = Module<DorsaVelTexture>(root, "DorsaVelTexture");
        Assert.Null(texture.MainTexture);
        texture.Texture = Resources.Load<Texture>("Icon/star");
        Assert.Same(texture.Texture, texture.MainTexture);

        DorsaVelEmpty empty = Module<DorsaVelEmpty>(root, "DorsaVelEmpty");
        empty.RaycastTarget = true;
        Assert.True(empty.CachedObj.GetComponent<GUIEmpty>().raycastTarget);
        Assert.Null(empty.CachedObj.GetComponent<GUIEmpty>().material);
        // SetNativeSize on the empty graphic gives the root's 1440 by 720.
        empty.SetNativeSize();
        Assert.Equal(new Vector2(1440, 720), empty.SizeDelta);
    }

    /// <summary>
    /// Rebuilds for PreRender so that the CanvasRenderer mesh, read right after, includes any mesh
    /// modifier; each glyph is one quad of four vertices.
    /// </summary>
    static Vector3[] Mesh(DorsaVelText text)
    {
        text.Rebuild(CanvasUpdate.PreRender);
        return text.CanvasRenderer.GetMesh().vertices;
    }

    [Theory]
    [InlineData(TextAnchor.UpperLeft, 0f)]
    [InlineData(TextAnchor.MiddleCenter, 0.5f)]
    [InlineData(TextAnchor.LowerRight, 1f)]
    public void TextSpacingSpreadsLettersByLine(TextAnchor alignment, float share)
    {
        DorsaVelText text = DorsaVelManager.CreateText(DorsaVelTests.Root(), "Spaced");
        text.FontSize = 20;
        text.Alignment = alignment;
        text.Text = "abc\nde";
        Vector3[] plain = Mesh(text);
        text.CachedObj.AddComponent<TextSpacing>().spacing = 10;
        Vector3[] spaced = Mesh(text);

        // Spacing 10 at size 20 moves each letter 2 further than the one before it: a, b and c by
        // 0, 2 and 4, the newline quad by 0, and d and e by 0 and 2.
        float[] expected = { 0, 2, 4, 0, 0, 2 };
        // A line grows by 2 for each gap, 4 for abc and 2 for de, and the alignment pulls it back
        // by its share of that growth: none for left, half for centre, all for right.
        float[] lineShift = { 4 * share, 4 * share, 4 * share, 0, 2 * share, 2 * share };
        for (int q = 0; q < 6; q++)
        {
            Assert.Equal(plain[q * 4].x + expected[q] - lineShift[q], spaced[q * 4].x, 3);
            Assert.Equal(plain[q * 4 + 2].x + expected[q] - lineShift[q], spaced[q * 4 + 2].x, 3);
        }
    }

    [Fact]
    public void TextRichUnderlinesEachLine()
    {
        DorsaVelText text = DorsaVelManager.CreateText(DorsaVelTests.Root(), "Rich");
        text.FontSize = 20;
        text.Text = "abc\nd";
        text.CachedObj.AddComponent<TextRich>();
        Vector3[] verts = Mesh(text);

        // abc\nd gives five glyph quads, the newline included, and TextRich adds one underline
        // quad per line, 28 vertices in all.
        Assert.Equal(5 * 4 + 2 * 4, verts.Length);
        // The first underline runs from a's left edge to vertex 9, a corner of c's quad; the
        // second starts at d and is 10 long.
        Assert.Equal(verts[0].x, verts[20].x);
        Assert.Equal(verts[9].x, verts[21].x);
        Assert.Equal(verts[16].x, verts[24].x);
        Assert.Equal(verts[16].x + 10, verts[25].x);
        // The second underline lies as far below the first as d's quad lies below a's.
        Assert.Equal(verts[20].y + verts[16].y - verts[0].y, verts[24].y);

        text.Pivot = new Vector2(0, 1);
        verts = Mesh(text);
        Assert.Equal(0, verts[20].x);
    }
}
