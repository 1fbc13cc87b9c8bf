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
    protected static readonly string ScorePath = Path.Combine(AppContext.BaseDirectory, "score.musicxml");
    protected const float Top = -150, Line = 35, SystemHeight = 640;

    protected SceneTest()
    {
        foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            UnityEngine.Object.Destroy(g);
    }

    protected static UI_Control Start(bool practiceMode = false)
    {
        UI_Control control = Scene.Build(ScorePath, practiceMode);
        Scene.Start(control);
        return control;
    }

    // A DrawScrore made as UI_Control.Start makes it, on the example's scene.
    protected static DrawScrore Viewer(string path = null)
    {
        UI_Control control = Scene.Build(ScorePath, false);
        return new DrawScrore(new Score(File.ReadAllText(path ?? ScorePath)), control.canvas, control.notePrefabs);
    }

    protected static List<GameObject> Drawn()
    {
        Transform content = GameObject.Find("scrollContent").transform;
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).gameObject).Where(g => g.activeSelf).ToList();
    }

    protected static List<VectorLine> Lines(string name) =>
        Drawn().Where(g => g.name == name).Select(g => g.GetComponent<VectorLineObject>().vectorLine).ToList();

    protected static List<Text> Texts() => Drawn().Select(g => g.GetComponent<Text>()).Where(t => t != null).ToList();

    protected static List<Image> Images(string sprite) =>
        Drawn().Select(g => g.GetComponent<Image>()).Where(i => i != null && i.sprite != null && i.sprite.name == sprite).ToList();

    protected static List<NoteControl> Notes() => Drawn().Select(g => g.GetComponent<NoteControl>()).Where(n => n != null).ToList();

    // A line's points in content coordinates.
    protected static List<Vector2> Points(VectorLine line) =>
        line.points2.Select(p => (Vector2)(line.rectTransform.localPosition + p)).ToList();

    protected static int SystemOf(float y) => (int)((Top - y) / SystemHeight);
}

public class DrawingTests : SceneTest
{
    [Fact]
    public void StartDrawsTheScoreAsAScrollingPage()
    {
        Start();
        Assert.Equal(5 * SystemHeight, GameObject.Find("scrollContent").GetComponent<RectTransform>().sizeDelta.y);
        List<VectorLine> staves = Lines("stave");
        Assert.Equal(5 * 2 * 5, staves.Count);
        Assert.Equal(new[] { Top, Top - Line, Top - 2 * Line, Top - 3 * Line, Top - 4 * Line }, staves.Take(5).Select(l => Points(l)[0].y));
        Assert.Equal(5, Images("高音谱号").Count);
        Assert.Equal(5, Images("低音谱号").Count);
        Assert.Equal(10, Images("升记号").Count);
        Assert.All(Texts().Where(t => t.text == "4"), t => Assert.Equal(0, SystemOf(t.transform.localPosition.y)));
        Assert.Equal(4, Texts().Count(t => t.text == "4"));
        Assert.Equal(5, Drawn().Count(g => g.name == "GrandstaffImage(Clone)"));

        // G4 on the treble's second line, middle C on a ledger line below it.
        Assert.Contains(Notes(), n => n.transform.localPosition.y == Top - 3 * Line && n.noteHead.GetComponent<Image>().sprite?.name == "二分音符符头");
        NoteControl middleC = Notes().Single(n => n.transform.localPosition.y == Top - 5 * Line);
        Assert.Contains(Lines("AddLine"), l => Points(l)[0].y == Top - 5 * Line && Points(l)[0].x < middleC.transform.localPosition.x && Points(l)[1].x > middleC.transform.localPosition.x);
        Assert.Contains(Notes(), n => n.rest.activeSelf && n.rest.GetComponent<Image>().sprite.name == "四分休止符");
        Assert.Contains(Notes(), n => n.pointUp.activeSelf);
        Assert.Contains(Notes(), n => n.flat.activeSelf);
        Assert.Contains(Notes(), n => n.natural.activeSelf);

        Assert.Subset(Texts().Select(t => t.text).ToHashSet(), new HashSet<string> { "Hap", "py", "dolce", "p", "Fine", "D.C. al Fine" });
        List<VectorLine> curves = Lines("tie");
        Assert.Equal(2, curves.Count);
        Assert.All(curves, c => Assert.Equal(51, c.points2.Count));
        Assert.True(Lines("beam").Count >= 3);

        // The end barline: three thin lines and one 15 to the left of the last.
        List<float> ends = Lines("Normal Barline").Where(l => SystemOf(Points(l)[0].y) == 4).Select(l => Points(l)[0].x).ToList();
        Assert.Equal(new[] { 100f, 2148, 2145, 2142, 2133 }, ends);
    }

    [Fact]
    public void PracticeModeDrawsOneLongSystem()
    {
        Start(practiceMode: true);
        Assert.Equal(new Vector2(2048f * 6 / 4, SystemHeight), GameObject.Find("scrollContent").GetComponent<RectTransform>().sizeDelta);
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
        viewer = Viewer(WithTempo(48));
        viewer.Draw(new Vector2(100, Top));
        Assert.True(at96 > 0);
        Assert.Equal(at96 / 2, viewer.ScrollSpeed(), 3);
    }

    protected static string WithTempo(int tempo)
    {
        string path = Path.Combine(Path.GetTempPath(), "score-" + tempo + ".musicxml");
        File.WriteAllText(path, File.ReadAllText(ScorePath).Replace("tempo=\"96\"", "tempo=\"" + tempo + "\""));
        return path;
    }

    [Fact]
    public void DestroyLineClearsTheCanvas()
    {
        DrawScrore viewer = Viewer();
        viewer.Draw(new Vector2(100, Top));
        viewer.DestroyLine();
        Assert.Equal(0, GameObject.Find("staffCanvas").transform.childCount);
    }

    [Fact]
    public void NoteStatesColourTheActivePartsOfADrawnNote()
    {
        Start();
        NoteControl note = Notes().First(n => n.stemUp.activeSelf);
        Image head = note.noteHead.GetComponent<Image>();
        Image hidden = note.sharp.GetComponent<Image>();
        note.SetHighLightColor();
        Assert.Equal((Color)new Color32(127, 193, 7, 255), head.color);
        note.SetFaultColor();
        Assert.Equal((Color)new Color32(255, 69, 69, 255), head.color);
        note.SetPreColor();
        Assert.Equal(Color.cyan, note.stemUp.GetComponent<Image>().color);
        note.SetNormalColor();
        Assert.Equal(Color.black, head.color);
        Assert.NotEqual(Color.black, hidden.color);

        MusicXml.Note up = new MusicXml.Note("quarter", 1, 4, 4, 1, 0);
        up.stem = new Stem(STEM_DIRECTION.UP);
        note.SetCursor(up, true, Color.cyan);
        Assert.Equal((true, false, 0.7f), (note.highLightUp.activeSelf, note.highLightDown.activeSelf, note.highLightUp.GetComponent<Image>().color.a));
        note.SetCursor(up, false, Color.cyan);
        Assert.False(note.highLightUp.activeSelf);
        note.SetDot(-1);
        Assert.Equal((true, Color.black), (note.pointDown.activeSelf, note.pointDown.GetComponent<Image>().color));
    }

    [Fact]
    public void NoteStatesInSpriteMode()
    {
        NoteControl note = UnityEngine.Object.Instantiate(Scene.NotePrefab<SpriteRenderer>()).GetComponent<NoteControl>();
        MusicXml.Note down = new MusicXml.Note("16th", 1, 1, 4, 1, 0);
        down.stem = new Stem(STEM_DIRECTION.DOWN);
        note.SetNoteAppearance(down, "1");
        Assert.Equal((true, true, "十六分音符符尾"), (note.stemDown.activeSelf, note.tailDown.activeSelf, note.tailDown.GetComponent<SpriteRenderer>().sprite.name));
        note.SetHighLightColor();
        Assert.Equal((Color)new Color32(127, 193, 7, 255), note.tailDown.GetComponent<SpriteRenderer>().color);
        note.SetCursor(down, true, Color.cyan);
        Assert.Equal((false, true, Color.cyan), (note.highLightUp.activeSelf, note.highLightDown.activeSelf, note.highLightDown.GetComponent<SpriteRenderer>().color));
        note.SetDot();
        Assert.True(note.pointNormal.activeSelf);

        NoteControl rest = UnityEngine.Object.Instantiate(Scene.NotePrefab<SpriteRenderer>()).GetComponent<NoteControl>();
        rest.SetNoteAppearance(new MusicXml.Note("whole", 1, 1, 4, 1), "1");
        Assert.Equal((true, false, "休止符"), (rest.rest.activeSelf, rest.noteHead.activeSelf, rest.rest.GetComponent<SpriteRenderer>().sprite.name));
    }
}
