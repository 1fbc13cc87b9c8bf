/*
 * Tests build the example scene, either run UI_Control's Start or make a DrawScrore directly and
 * call Draw, then read back what was drawn among the direct children of scrollContent, checking
 * counts, sprite names and positions. SceneTest's constructor destroys the objects left by the
 * previous test. That matters because the scene is one static list, and it is also why the tests
 * run one at a time. Edited writes a changed copy of the example score, so each rule is tried on a
 * variant. Positions are in content coordinates: y falls from Top by Line per staff line and by
 * SystemHeight per system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MusicXml;
using ScoreDrawing;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a new example scene.
public abstract class SceneTest
{
    /// <summary>
    /// The score is read from beside the test binary, so it must be copied to the output folder.
    /// </summary>
    protected static readonly string ScorePath = Path.Combine(AppContext.BaseDirectory, "score.musicxml");
    /// <summary>
    /// Top is the y of the first staff line of system 0, Line the gap between staff lines,
    /// SystemHeight the step from one system to the next; five systems make 5 × 640 = 3200.
    /// </summary>
    protected const float Top = -150, Line = 35, SystemHeight = 640;

    protected SceneTest()
    {
        // FindObjectsOfType gives only objects active in their hierarchy, so inactive ones stay in
        // the scene list. Destroying a parent also removes its children, so a child met later is
        // only removed again, which does nothing.
        foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            UnityEngine.Object.Destroy(g);
    }

    protected static UI_Control Start(bool practiceMode = false)
    {
        // Build then Start, the same steps Program.Main takes before printing.
        UI_Control control = Scene.Build(ScorePath, practiceMode);
        Scene.Start(control);
        return control;
    }

    // A DrawScrore made as UI_Control.Start makes it, on the example's scene.
    protected static DrawScrore Viewer(string path = null)
    {
        UI_Control control = Scene.Build(ScorePath, false);
        // Build still makes the canvas and prefabs, but Start is never called, so nothing is drawn
        // until the test calls Draw.
        return new DrawScrore(new Score(File.ReadAllText(path ?? ScorePath)), control.canvas, control.notePrefabs);
    }

    // The example's score, edited, in a file of its own.
    protected static string Edited(string name, Func<string, string> edit)
    {
        // The name keeps variants apart; the file is rewritten on each run.
        string path = Path.Combine(Path.GetTempPath(), "score-" + name + ".musicxml");
        File.WriteAllText(path, edit(File.ReadAllText(ScorePath)));
        return path;
    }

    protected static List<GameObject> Drawn()
    {
        Transform content = GameObject.Find("scrollContent").transform;
        // Only active direct children of scrollContent count; a note's parts are reached through
        // its NoteControl, not listed here.
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).gameObject).Where(g => g.activeSelf).ToList();
    }

    protected static List<VectorLine> Lines(string name) =>
        Drawn().Where(g => g.name == name).Select(g => g.GetComponent<VectorLineObject>().vectorLine).ToList();

    protected static List<Text> Texts() => Drawn().Select(g => g.GetComponent<Text>()).Where(t => t != null).ToList();

    /// <summary>
    /// A sprite's name is its file name without .png, as Resources.Load sets it.
    /// </summary>
    protected static List<Image> Images(string sprite) =>
        Drawn().Select(g => g.GetComponent<Image>()).Where(i => i != null && i.sprite != null && i.sprite.name == sprite).ToList();

    protected static List<NoteControl> Notes() => Drawn().Select(g => g.GetComponent<NoteControl>()).Where(n => n != null).ToList();

    // A line's points in content coordinates.
    protected static List<Vector2> Points(VectorLine line) =>
        line.points2.Select(p => (Vector2)(line.rectTransform.localPosition + (Vector3)p)).ToList();

    /// <summary>
    /// Truncation toward zero gives the system index: y = -1605 gives (−150 + 1605) / 640 ≈ 2.27,
    /// so system 2; a y slightly above Top, such as -100, gives -0.08 and so 0.
    /// </summary>
    protected static int SystemOf(float y) => (int)((Top - y) / SystemHeight);
}

public class DrawingTests : SceneTest
{
    [Fact]
    public void StartDrawsTheScoreAsAScrollingPage()
    {
        Start();
        // Five systems of 640 each make 3200.
        Assert.Equal(5 * SystemHeight, GameObject.Find("scrollContent").GetComponent<RectTransform>().sizeDelta.y);
        List<VectorLine> staves = Lines("stave");
        // 5 systems × 2 staves × 5 lines.
        Assert.Equal(5 * 2 * 5, staves.Count);
        // The first five staff lines are system 0's treble staff, from Top down in steps of 35.
        Assert.Equal(new[] { Top, Top - Line, Top - 2 * Line, Top - 3 * Line, Top - 4 * Line }, staves.Take(5).Select(l => Points(l)[0].y));
        Assert.Equal(5, Images("高音谱号").Count);
        Assert.Equal(5, Images("低音谱号").Count);
        // One sharp per staff per system: 2 × 5.
        Assert.Equal(10, Images("升记号").Count);
        // The time signature's "4"s, one numerator and one denominator per staff, all sit in
        // system 0.
        Assert.All(Texts().Where(t => t.text == "4"), t => Assert.Equal(0, SystemOf(t.transform.localPosition.y)));
        Assert.Equal(4, Texts().Count(t => t.text == "4"));
        // The brace image is cloned once per system.
        Assert.Equal(5, Drawn().Count(g => g.name == "GrandstaffImage(Clone)"));

        // G4 on the treble's second line, middle C on a ledger line below it.
        Assert.Contains(Notes(), n => n.transform.localPosition.y == Top - 3 * Line && n.noteHead.GetComponent<Image>().sprite?.name == "二分音符符头");
        // Middle C sits one interval below the treble's bottom line at Top − 4 × Line, at Top − 5
        // × Line = −325.
        NoteControl middleC = Notes().Single(n => n.transform.localPosition.y == Top - 5 * Line);
        // The ledger line lies at the note's y and reaches past both sides of the note's x.
        Assert.Contains(Lines("AddLine"), l => Points(l)[0].y == Top - 5 * Line && Points(l)[0].x < middleC.transform.localPosition.x && Points(l)[1].x > middleC.transform.localPosition.x);
        Assert.Contains(Notes(), n => n.rest.activeSelf && n.rest.GetComponent<Image>().sprite.name == "四分休止符");
        Assert.Contains(Notes(), n => n.stemDown.activeSelf);
        Assert.Contains(Notes(), n => n.tailUp.activeSelf && n.tailUp.GetComponent<Image>().sprite.name == "十六分音符符尾");
        // The chord C5 E5 G5 under the 8va: three heads a line interval apart in one column.
        Assert.Contains(Notes().Where(n => !n.rest.activeSelf).GroupBy(n => (n.transform.localPosition.x, SystemOf(n.transform.localPosition.y))), c => c.Select(n => n.transform.localPosition.y).OrderBy(y => y)
            .SequenceEqual(new[] { Top - 2 * SystemHeight - 5 * Line, Top - 2 * SystemHeight - 4 * Line, Top - 2 * SystemHeight - 3 * Line }));
        Assert.Contains(Notes(), n => n.pointUp.activeSelf);
        Assert.Contains(Notes(), n => n.flat.activeSelf);
        Assert.Contains(Notes(), n => n.natural.activeSelf);

        Assert.Subset(Texts().Select(t => t.text).ToHashSet(), new HashSet<string> { "Hap", "py", "dolce", "p", "Fine", "D.C. al Fine" });
        List<VectorLine> curves = Lines("tie");
        Assert.Equal(2, curves.Count);
        // 51 points match a curve made in 50 segments, since MakeCurve adds segments + 1 points.
        Assert.All(curves, c => Assert.Equal(51, c.points2.Count));
        Assert.True(Lines("beam").Count >= 3);

        // The last system: its opening barline, then the end barline: the heavy part (three lines 3 apart) and the thin line 15 to its left.
        List<float> ends = Lines("Normal Barline").Where(l => SystemOf(Points(l)[0].y) == 4).Select(l => Points(l)[0].x).ToList();
        // In drawing order: the system's start at 100, then 2148, 2145 and 2142, then 2148 − 15 =
        // 2133.
        Assert.Equal(new[] { 100f, 2148, 2145, 2142, 2133 }, ends);
    }

    [Fact]
    public void PracticeModeDrawsOneLongSystem()
    {
        Start(practiceMode: true);
        // Width 2048 × 6 / 4 = 3072, height one system of 640.
        Assert.Equal(new Vector2(2048f * 6 / 4, SystemHeight), GameObject.Find("scrollContent").GetComponent<RectTransform>().sizeDelta);
        // One system: 2 staves × 5 lines.
        Assert.Equal(10, Lines("stave").Count);
        Assert.Single(Images("高音谱号"));
        Assert.Equal(0, Drawn().Count(g => g.name == "GrandstaffImage(Clone)"));
        Assert.All(Notes(), n => Assert.Equal(0, SystemOf(n.transform.localPosition.y)));
    }

    [Fact]
    public void LayoutQueriesAfterDrawing()
    {
        DrawScrore viewer = Viewer();
        viewer.Draw(new Vector2(100, Top));
        Assert.Equal(5, viewer.GetSystemCount());
        // Indices 0 to 5 map to systems 1, 1, 2, 3, 4, 5, and index 6 gives 0.
        Assert.Equal(new[] { 1, 1, 2, 3, 4, 5, 0 }, new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(viewer.GetSystemNumber));
        // 2 line intervals, the F clef 100 wide at scale 3 + 0.2, the key 15, then 10.
        Assert.Equal(70 + 320 + 15 + 10, viewer.GetHeadLength());
    }

    [Fact]
    public void ScrollSpeedFollowsTheTempo()
    {
        DrawScrore viewer = Viewer();
        viewer.Draw(new Vector2(100, Top));
        float at96 = viewer.ScrollSpeed();
        viewer = Viewer(Edited("tempo48", xml => xml.Replace("tempo=\"96\"", "tempo=\"48\"")));
        viewer.Draw(new Vector2(100, Top));
        Assert.True(at96 > 0);
        // Halving the tempo halves the scroll speed, to 3 decimal places.
        Assert.Equal(at96 / 2, viewer.ScrollSpeed(), 3);
    }

    [Fact]
    public void DestroyLineClearsTheCanvas()
    {
        DrawScrore viewer = Viewer();
        viewer.Draw(new Vector2(100, Top));
        viewer.DestroyLine();
        // Not even scrollContent is left under staffCanvas.
        Assert.Equal(0, GameObject.Find("staffCanvas").transform.childCount);
    }

    [Fact]
    public void TheButtonHandlerLogsItsLine()
    {
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        // Debug.Log writes to standard error, so swapping Console.Error captures the handler's
        // message; finally restores it even if the handler throws.
        try { Scene.Build(ScorePath, false).onCLick(); }
        finally { Console.SetError(error); }
        Assert.Equal("sdfsdfsdfdsfdf", log.ToString().Trim());
    }

    [Fact]
    public void NoteStatesColourTheActivePartsOfADrawnNote()
    {
        Start();
        NoteControl note = Notes().First(n => n.stemUp.activeSelf);
        Image head = note.noteHead.GetComponent<Image>();
        Image hidden = note.sharp.GetComponent<Image>();
        note.SetHighLightColor();
        // Color32 becomes Color by dividing each byte by 255, so 127 becomes about 0.498.
        Assert.Equal((Color)new Color32(127, 193, 7, 255), head.color);
        note.SetFaultColor();
        Assert.Equal((Color)new Color32(255, 69, 69, 255), head.color);
        note.SetPreColor();
        Assert.Equal(Color.cyan, note.stemUp.GetComponent<Image>().color);
        note.SetNormalColor();
        Assert.Equal(Color.black, head.color);
        // The sharp is hidden, and keeps a colour other than black after SetNormalColor.
        Assert.NotEqual(Color.black, hidden.color);

        MusicXml.Note up = new MusicXml.Note("quarter", 1, 4, 4, 1, 0);
        up.stem = new Stem(STEM_DIRECTION.UP);
        note.SetCursor(up, true, Color.cyan);
        // An up stem shows only the upper highlight, at alpha 0.7.
        Assert.Equal((true, false, 0.7f), (note.highLightUp.activeSelf, note.highLightDown.activeSelf, note.highLightUp.GetComponent<Image>().color.a));
        note.SetCursor(up, false, Color.cyan);
        Assert.False(note.highLightUp.activeSelf);
        // SetDot(-1) shows the lower dot, in black.
        note.SetDot(-1);
        Assert.Equal((true, Color.black), (note.pointDown.activeSelf, note.pointDown.GetComponent<Image>().color));
    }

    [Fact]
    public void NoteStatesInSpriteMode()
    {
        // The prefab made here stays in the scene beside the clone; Instantiate repoints the
        // clone's NoteControl fields to the clone's own parts.
        NoteControl note = UnityEngine.Object.Instantiate(Scene.NotePrefab<SpriteRenderer>()).GetComponent<NoteControl>();
        MusicXml.Note down = new MusicXml.Note("16th", 1, 1, 4, 1, 0);
        down.stem = new Stem(STEM_DIRECTION.DOWN);
        note.SetNoteAppearance(down, "1");
        Assert.Equal((true, true, "十六分音符符尾"), (note.stemDown.activeSelf, note.tailDown.activeSelf, note.tailDown.GetComponent<SpriteRenderer>().sprite.name));
        note.SetHighLightColor();
        Assert.Equal((Color)new Color32(127, 193, 7, 255), note.tailDown.GetComponent<SpriteRenderer>().color);
        note.SetCursor(down, true, Color.cyan);
        // A down stem shows only the lower highlight, in the colour passed.
        Assert.Equal((false, true, Color.cyan), (note.highLightUp.activeSelf, note.highLightDown.activeSelf, note.highLightDown.GetComponent<SpriteRenderer>().color));
        note.SetDot();
        Assert.True(note.pointNormal.activeSelf);

        NoteControl rest = UnityEngine.Object.Instantiate(Scene.NotePrefab<SpriteRenderer>()).GetComponent<NoteControl>();
        // A note built with these five arguments is expected to be drawn as a rest, with its own
        // rest sprite.
        rest.SetNoteAppearance(new MusicXml.Note("whole", 1, 1, 4, 1), "1");
        Assert.Equal((true, false, "休止符"), (rest.rest.activeSelf, rest.noteHead.activeSelf, rest.rest.GetComponent<SpriteRenderer>().sprite.name));
    }
}

public class DrawingRuleTests : SceneTest
{
    [Fact]
    public void ForwardRepeatAtASystemsStartMirrorsTheRepeatEnd()
    {
        Start();
        List<VectorLine> barlines = Lines("Normal Barline").Where(l => SystemOf(Points(l)[0].y) == 1).ToList();
        Assert.Equal(new[] { 100f, 103, 106, 115, 2148 }, barlines.Select(l => Points(l)[0].x));
        List<Image> dots = Images("圆").Where(i => SystemOf(i.transform.localPosition.y) == 1).ToList();
        Assert.Equal(4, dots.Count);
        // Four dots, two per staff, all at x 130.
        Assert.All(dots, d => Assert.Equal(130, d.transform.localPosition.x));
    }

    [Fact]
    public void LaterSystemsAreSpacedAndShiftedByTheirOwnMeasures()
    {
        Start();
        Assert.All(Notes(), n => Assert.InRange(n.transform.localPosition.x, 100, 2148));
        VectorLine octave = Lines("octave shift").Single();
        Assert.Equal(2, SystemOf(octave.rectTransform.localPosition.y));
        // Both texts carry the octave shift's tag, "8" before "va".
        Assert.Equal(new[] { "8", "va" }, Texts().Where(t => t.tag == "octave shift").Select(t => t.text));
    }

    [Fact]
    public void MeasuresPerSystemKeepsTheLastSystemInsideTheScore()
    {
        // Drops every line holding the opening tag of measure 5.
        DrawScrore viewer = Viewer(Edited("five", xml => string.Join("\n", xml.Split('\n').Where(l => !l.Contains("<measure number=\"5\"")))));
        viewer.SetMeasuresPerSystem(2);
        viewer.Draw(new Vector2(100, Top));
        Assert.Equal(3, viewer.GetSystemCount());
        // At 2 measures a system, indices 0 to 4 map to 1, 1, 2, 2, 3: five measures need three
        // systems, the last holding one.
        Assert.Equal(new[] { 1, 1, 2, 2, 3 }, new[] { 0, 1, 2, 3, 4 }.Select(viewer.GetSystemNumber));
    }

    [Fact]
    public void SixteenthBeamOfAnEighthAndTwoSixteenthsIsDrawn()
    {
        Start();
        List<VectorLine> beams = Lines("beam").Where(l => SystemOf(Points(l)[0].y) == 0).ToList();
        // System 0 holds three beams, the sixteenth beam among them.
        Assert.Equal(3, beams.Count);
        // The sixteenth beam lies under the eighth beam's second segment.
        Assert.Contains(beams, b => beams.Any(p => p != b && Points(p)[1].x == Points(b)[1].x && Points(p)[2].x == Points(b)[2].x));
    }

    [Fact]
    public void TwoSixteenthBeamsInOneBeamGroupAreDrawnApart()
    {
        // The eighth A4 of measure 1 made two sixteenths: the group is A A B C, sixteenth beams under A A and under B C.
        string eighth = "<duration>2</duration><type>eighth</type><stem>up</stem><staff>1</staff><beam number=\"1\">begin</beam></note>";
        Viewer(Edited("sixteenths", xml => xml.Replace(eighth, eighth.Replace("2", "1").Replace("eighth", "16th").Replace("</beam>", "</beam><beam number=\"2\">begin</beam>")
            + "<note><pitch><step>A</step><octave>4</octave></pitch>" + eighth.Replace("2", "1").Replace("eighth", "16th").Replace("begin", "continue").Replace("</beam>", "</beam><beam number=\"2\">end</beam>"))))
            .Draw(new Vector2(100, Top));
        List<(float, float)> spans = Lines("beam").Where(l => SystemOf(Points(l)[0].y) == 0).Select(l => (Points(l)[1].x, Points(l)[2].x)).ToList();
        // Each beam is keyed by the x span of its second segment; counted left to right, the first
        // and last spans are each drawn by two beams, an eighth beam and a sixteenth one, and the
        // middle span by one.
        Assert.Equal(new[] { 2, 1, 2 }, spans.Distinct().OrderBy(s => s.Item1).Select(s => spans.Count(t => t == s)));
    }

    [Fact]
    public void TiesAndSlursEndOnTheirOwnNotes()
    {
        // Measure 1's tied G4s made the seconds G4 A4, each tied; measure 2's slur E5-B4 made E5-Bb4 around a slur D5-B4.
        string a4 = "<note><chord/><pitch><step>A</step><octave>4</octave></pitch><duration>8</duration><tie type=\"{0}\"/><type>half</type><stem>up</stem><staff>1</staff></note>";
        string tieStop = "<tie type=\"stop\"/><type>quarter</type><stem>up</stem><staff>1</staff><notations><tied type=\"stop\"/></notations></note>";
        string slur = "<notations><slur number=\"{0}\" type=\"{1}\" orientation=\"over\"/></notations>";
        string d5 = "<step>D</step><octave>5</octave></pitch><duration>2</duration><type>eighth</type><stem>down</stem><staff>1</staff><beam number=\"1\">end</beam>";
        string bFlat4 = "<accidental>flat</accidental><stem>down</stem><staff>1</staff>";
        Viewer(Edited("ties", xml => xml.Replace("<text>py</text></lyric></note>", "<text>py</text></lyric></note>" + string.Format(a4, "start"))
            .Replace(tieStop, tieStop + string.Format(a4, "stop").Replace("8", "4").Replace("half", "quarter"))
            .Replace(d5, d5 + string.Format(slur, 2, "start"))
            .Replace(string.Format(slur, 1, "stop"), string.Format(slur, 2, "stop"))
            .Replace(bFlat4, bFlat4 + string.Format(slur, 1, "stop"))))
            .Draw(new Vector2(100, Top));
        List<List<Vector2>> curves = Lines("tie").Select(Points).ToList();
        // Span of each tie in system 0, from its first point to its last.
        List<float> tieSpans = curves.Where(c => SystemOf(c[0].y) == 0).Select(c => c.Last().x - c[0].x).ToList();
        Assert.Equal(2, tieSpans.Count);
        // The two added ties span the same width.
        Assert.Equal(tieSpans[0], tieSpans[1]);
        float bFlat = Notes().Single(n => n.flat.activeSelf).transform.localPosition.x;
        // In system 1 one curve ends 2 to the right of the B flat's x.
        Assert.Equal(1, curves.Count(c => SystemOf(c[0].y) == 1 && c.Last().x == bFlat + 2));
    }

    [Theory]
    [InlineData(3, "升记号", 0f, 0, -3, 1)]
    [InlineData(-2, "降记号", -15 - 2 * Line, 0, 3)]
    public void KeySignatureDrawsEachSharpOrFlatOnItsLineInBothStaves(int fifths, string sprite, float first, params int[] halfLines)
    {
        Viewer(Edited("key" + fifths, xml => xml.Replace("<fifths>1</fifths>", "<fifths>" + fifths + "</fifths>"))).Draw(new Vector2(100, Top));
        // Each half line is Line / 2 = 17.5: three sharps sit at −150, −202.5 and −132.5; two
        // flats start at −150 − 15 − 70 = −235, then −182.5.
        List<float> treble = halfLines.Select(h => Top + first + h * Line / 2).ToList();
        List<Image> key = Images(sprite).Take(2 * halfLines.Length).ToList();
        // The bass staff's signs sit 160 + 5 × 35 = 335 below the treble ones.
        Assert.Equal(treble.Concat(treble.Select(y => y - 160 - 5 * Line)), key.Select(i => i.transform.localPosition.y));
        // The treble's signs step 15 to the right.
        Assert.Equal(Enumerable.Range(0, halfLines.Length).Select(k => key[0].transform.localPosition.x + 15 * k), key.Take(halfLines.Length).Select(i => i.transform.localPosition.x));
        // Per system 2 staves, over five systems.
        Assert.Equal(5 * 2 * halfLines.Length, Images(sprite).Count);
    }

    [Fact]
    public void ShowNoteStepShowsAndHidesTheStepOfEachNote()
    {
        DrawScrore viewer = Viewer();
        viewer.Draw(new Vector2(100, Top));
        viewer.ShowNoteStep(true);
        List<Text> steps = Texts().Where(t => t.name == "txtStep").ToList();
        Assert.Equal(Notes().Count(n => !n.rest.activeSelf), steps.Count);
        // G4 sits on the treble staff's second line from the bottom, at Top − 3 × Line.
        Assert.Contains(steps, t => t.text == "G" && t.transform.localPosition.y == Top - 3 * Line);
        // Each step text sits at its note's y and one Line to the right of it.
        Assert.All(steps, t => Assert.Contains(Notes(), n => n.transform.localPosition.y == t.transform.localPosition.y
            && n.transform.localPosition.x + Line == t.transform.localPosition.x));
        viewer.ShowNoteStep(false);
        Assert.DoesNotContain(Texts(), t => t.name == "txtStep");
        viewer.ShowNoteStep(true);
        // Showing the steps again gives the same number of texts as the first time.
        Assert.Equal(steps.Count, Texts().Count(t => t.name == "txtStep"));
    }

    [Fact]
    public void BassStaffLedgerLinesStartOutsideTheBassStaff()
    {
        // The chord G2 D3 of measure 1 made G2 C4: G2 on the bass staff's bottom line, middle C just above the bass staff.
        Viewer(Edited("bassC4", xml => xml.Replace("<chord/><pitch><step>D</step><octave>3</octave>", "<chord/><pitch><step>C</step><octave>4</octave>")))
            .Draw(new Vector2(100, Top));
        // Top − 160 − 140 = −450, the bass staff's top line.
        float bassTop = Top - 160 - 4 * Line;
        List<float> ledgers = Lines("AddLine").Select(l => Points(l)[0].y).ToList();
        // Middle C gets a ledger line below the treble staff at −325 and one above the bass staff
        // at −450 + 35 = −415.
        Assert.Equal(new[] { Top - 5 * Line, bassTop + Line }, ledgers.Where(y => SystemOf(y) == 0).OrderByDescending(y => y));
        // No ledger line falls on a staff line's y.
        Assert.Empty(ledgers.Intersect(Lines("stave").Select(l => Points(l)[0].y)));
    }

    [Fact]
    public void OctaveShiftLineSpansEachMeasureOfItsSystem()
    {
        string shift = "<direction placement=\"above\"><direction-type><octave-shift type=\"down\" size=\"8\"/></direction-type><staff>1</staff></direction>";
        string measure2 = "<measure number=\"2\" width=\"400\">";
        // The example's 8vb over measure 3, then over measures 2 and 3, at 2 measures a system.
        foreach (string path in new[] { ScorePath, Edited("octave23", xml => xml.Replace(shift, "").Replace(measure2, measure2 + shift)) })
        {
            DrawScrore viewer = Viewer(path);
            viewer.SetMeasuresPerSystem(2);
            viewer.Draw(new Vector2(100, Top));
        }
        List<float> spans = Lines("octave shift").Select(l => Points(l).Max(p => p.x) - Points(l).Min(p => p.x)).ToList();
        Assert.Equal(2, spans.Count);
        // The edited score's line must be longer by at least (2048 − 415) / 6 ≈ 272.2 and at most
        // 2048; 415 is the head length found in LayoutQueriesAfterDrawing.
        Assert.InRange(spans[1] - spans[0], (2048 - 415) / 6f, 2048);
    }

    [Fact]
    public void DrawInfoSystemIntervalAndZoomSetTheNextDraw()
    {
        DrawScrore viewer = Viewer();
        StaveDrawInfo info = new StaveDrawInfo();
        viewer.SetDrawInfo(info);
        Assert.Same(info, viewer.GetDrawInfo());
        // Staves shares the same info object, so its adjustments reach the viewer's next draw.
        Staves staves = new Staves(info, GameObject.Find("staffCanvas").GetComponent<Canvas>());
        staves.AdjustLineInterval(40);
        staves.AdjustStaveInterval(200);
        viewer.SetSystemInterval(1000);
        // Draw returns 5 systems × 1000 = 5000.
        Assert.Equal(5000, viewer.Draw(new Vector2(100, Top)));
        List<float> tops = Lines("stave").Where(l => Points(l)[0].x == 100).Select(l => Points(l)[0].y).ToList();
        Assert.Equal(new[] { Top, Top - 40, Top - 80, Top - 120, Top - 160, Top - 360, Top - 400, Top - 440, Top - 480, Top - 520 }, tops.Take(10));
        // The second system starts at Top − 1000.
        Assert.Contains(Top - 1000, tops);
    }
}
