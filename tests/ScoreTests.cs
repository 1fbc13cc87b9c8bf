using System.Globalization;
using System.Linq;
using MusicXml;
using Xunit;

public class ScoreTests
{
    const string Attributes = "<attributes><divisions>2</divisions><key><fifths>1</fifths></key><time><beats>3</beats><beat-type>4</beat-type></time>"
        + "<staves>2</staves><clef number=\"1\"><sign>G</sign><line>2</line></clef><clef number=\"2\"><sign>F</sign><line>4</line></clef></attributes>";

    /// <summary>
    /// Builds a C4 quarter note of duration 2 on staff 1. The inner markup goes between duration
    /// and type, and attrs is pasted straight after "&lt;note", so it must begin with a space.
    /// </summary>
    static string Note(string inner, string attrs = "") =>
        "<note" + attrs + "><pitch><step>C</step><octave>4</octave></pitch><duration>2</duration>" + inner + "<type>quarter</type><staff>1</staff></note>";

    static string Measure(int number, string content) => "<measure number=\"" + number + "\" width=\"300\">" + content + "</measure>";

    /// <summary>
    /// Wraps measures in a score-partwise document with one part, P1. Passing an empty head drops
    /// the title block, and instrument sets the instrument-name text.
    /// </summary>
    static Score Read(string measures, string head = "<work><work-title>Minuet</work-title></work>", string instrument = "Piano") =>
        new Score("<?xml version=\"1.0\"?><score-partwise version=\"3.0\">" + head
            + "<part-list><score-part id=\"P1\"><score-instrument id=\"P1-I1\"><instrument-name>" + instrument
            + "</instrument-name></score-instrument></score-part></part-list><part id=\"P1\">" + measures + "</part></score-partwise>");

    [Fact]
    public void ReadsTheScoreHeaderAndItsFirstMeasure()
    {
        // Two measures, numbered 0 and 1; only the first carries the attributes, so header values
        // must come from it.
        Score score = Read(Measure(0, Attributes + Note("")) + Measure(1, Note("")));
        Assert.Equal("Minuet", score.GetTitle());
        Assert.Equal(("Piano", "note"), (score.InstrumentName, score.InstrumentType));
        // BeatType is the beat-type 4, Divisions is 2, and the staff count 2 comes from staves.
        Assert.Equal((4, 2, 2), (score.BeatType, score.Divisions, score.GetStaves()));
        Assert.Equal(new[] { "G", "F" }, score.GetClefInfo().Select(c => c.sign));
        Assert.Equal(new[] { 2, 4 }, score.GetClefInfo().Select(c => c.line));
        // The measure count is 2, the first measure number is 0 and the first measure has 3 beats,
        // taken from the time signature.
        Assert.Equal((2, 0, 3), (score.GetMeasureCnt(), score.GetFirstMeasureNumber(), score.GetFirstMeasureBeats()));
        // GetPart is 1-based: GetPart(1) is expected to return the same object as element 0 of the
        // part list, and GetPart(2) returns null when there is only one part.
        Assert.Same(score.GetPartList()[0], score.GetPart(1));
        Assert.Null(score.GetPart(2));
    }

    [Fact]
    public void TitleComesFromMovementTitleOrWorkTitleAndUkuleleIsTab()
    {
        // With no work block, the title is expected to come from movement-title.
        Assert.Equal("Song", Read(Measure(1, Attributes), "<movement-title>Song</movement-title>").GetTitle());
        // The instrument type is expected to be "tab" for Ukulele, while Piano above gives "note".
        Score ukulele = Read(Measure(1, Attributes), "", "Ukulele");
        Assert.Equal(("Ukulele", "tab"), (ukulele.InstrumentName, ukulele.InstrumentType));
    }

    [Fact]
    public void TempoComesFromTheFirstSoundTempoOrIs72AndKeepsOnlyZeroToTwoHundredForty()
    {
        // The tempo is found in measure 2, so the search is not limited to the first measure.
        Assert.Equal(96, Read(Measure(1, Attributes) + Measure(2, "<sound tempo=\"96\"/>")).GetBeatsPerMinute());
        Score score = Read(Measure(1, Attributes));
        // With no sound tempo anywhere, the tempo falls back to 72.
        Assert.Equal(72, score.GetBeatsPerMinute());
        score.SetBeatsPerMinute(240);
        Assert.Equal(240, score.GetBeatsPerMinute());
        // Neither 0 nor 241 is expected to replace the stored 240.
        score.SetBeatsPerMinute(0);
        score.SetBeatsPerMinute(241);
        Assert.Equal(240, score.GetBeatsPerMinute());
    }

    [Fact]
    public void ReadsAMeasuresNotesDirectionsHarmonyBackupAndBarline()
    {
        // One measure mixing harmony, four kinds of direction, two notes, a tempo sound, a backup,
        // a rest and a right barline. Direction indexes below follow this document order:
        // metronome 0, words 1, dynamics 2, wedge 3.
        string content = Attributes
            + "<harmony><root><root-step>C</root-step></root><kind>major</kind></harmony>"
            + "<direction><direction-type><metronome><beat-unit>half</beat-unit><per-minute>60</per-minute></metronome></direction-type><staff>1</staff></direction>"
            + "<direction><direction-type><words default-x=\"5\" default-y=\"20\">dolce</words></direction-type><staff>2</staff></direction>"
            + "<direction><direction-type><dynamics><mf/></dynamics></direction-type></direction>"
            + "<direction><direction-type><wedge type=\"crescendo\"/></direction-type></direction>"
            + Note("<tie type=\"start\"/><voice>1</voice><stem>down</stem><beam number=\"1\">begin</beam><beam number=\"2\">forward hook</beam>"
                + "<notations><tied type=\"start\"/><slur type=\"start\" orientation=\"over\"/></notations><lyric><text>la</text></lyric>")
            + "<note><pitch><step>F</step><alter>1</alter><octave>5</octave></pitch><duration>3</duration><type>quarter</type><dot/><accidental>sharp</accidental><staff>1</staff></note>"
            + "<sound tempo=\"88\"/><backup><duration>4</duration></backup>"
            + "<note><rest/><duration>4</duration><type>half</type><staff>2</staff></note>"
            + "<barline location=\"right\"><bar-style>light-heavy</bar-style><repeat direction=\"backward\"/></barline>";
        Measure measure = Read(Measure(1, content)).GetPart(1).GetMeasureList()[0];
        // The type is qualified because the static Note helper in this class hides the type name.
        MusicXml.Note first = measure.GetNoteList()[0], second = measure.GetNoteList()[1], rest = measure.GetNoteList()[2];

        // Pitch fields are strings, and alter reads "0" when the note has no alter element.
        Assert.Equal(("C", "4", "0", "2", "quarter", "1"), (first.step, first.octave, first.alter, first.duration, first.type, first.staff));
        Assert.Equal(STEM_DIRECTION.DOWN, first.stem.GetDirection());
        Assert.Equal(new[] { "start" }, first.tieTypeList);
        // A slur with orientation "over" maps to SLUR_POSITION.UP.
        Assert.Equal((true, MusicXml.Note.SLUR_STATE.START, MusicXml.Note.SLUR_POSITION.UP), (first.hasSlur, first.slurState, first.slurPosition));
        // Beam types and beam numbers are kept as parallel lists, in document order.
        Assert.Equal(new[] { "begin", "forward hook" }, first.beamTypeList);
        Assert.Equal(new[] { 1, 2 }, first.beamNumberList);
        Assert.Equal((true, "la"), (first.hasLyric, first.lyricText));
        Assert.Equal(("F", "1", "5", true, "sharp"), (second.step, second.alter, second.octave, second.hasDot, second.accidental));
        // The rest follows the backup yet keeps measure number 1.
        Assert.Equal((true, "half", "2", 1), (rest.isRest, rest.type, rest.staff, rest.measureNumber));
        // Note ids count 0, 1, 2 in document order, and the backup does not reset them.
        Assert.Equal((0, 1, 2), (first.noteIdInMeasure, second.noteIdInMeasure, rest.noteIdInMeasure));

        // The harmony comes before any note and gets note index 0.
        Assert.Equal(("C", "major", 0), (measure.harmonyList[0].step, measure.harmonyList[0].kind, measure.harmonyList[0].noteIndex));
        // beatUnit comes from the metronome, but beatPerMinute is "88" from the sound tempo, not
        // the metronome's 60.
        Assert.Equal(("half", "88", true, true), (measure.beatUnit, measure.beatPerMinute, measure.hasMetro, measure.hasTempo));
        DirectionInfo words = measure.directionList[1];
        Assert.Equal(("words", "dolce", 2, 5f, 20f), (words.type, words.words, words.staff, words.defaultX, words.defaultY));
        Assert.Equal(("dynamics", "mf"), (measure.directionList[2].type, measure.dynamicStr));
        Assert.Equal(("wedge", "crescendo"), (measure.directionList[3].type, measure.wedge));
        // The backup follows two notes and is expected to carry id 2, with its duration kept as
        // the string "4".
        Assert.Equal((2, "4"), (measure.backupID, measure.backupDuration));
        Assert.Equal(("light-heavy", "backward", false), (measure.barlineInfo.barStyle, measure.barlineInfo.repeatString, measure.barlineInfo.isLeftLocation));
        // fifths and divisions stay strings, while beats is parsed to an int.
        Assert.Equal(("1", "2", 3), (measure.fifths, measure.divisions, measure.beats));
    }

    [Fact]
    public void ChordTakesThePreviousStemTieStopsSlurStopsUnderAndPrintObjectNo()
    {
        // The second note is a chord with no stem of its own that stops a tie and a slur under the
        // staff; the third is hidden with print-object="no".
        string content = Attributes + Note("<stem>up</stem>") + Note("<chord/><tie type=\"stop\"/><notations><slur type=\"stop\" orientation=\"under\"/></notations>")
            + Note("", " print-object=\"no\"");
        var notes = Read(Measure(1, content)).GetPart(1).GetMeasureList()[0].GetNoteList();
        Assert.True(notes[1].isChord);
        Assert.Same(notes[0], notes[1].prevNote);
        // The chord note takes the up stem of the note before it.
        Assert.Equal(STEM_DIRECTION.UP, notes[1].stem.GetDirection());
        Assert.True(notes[1].isTieStop);
        Assert.Equal((MusicXml.Note.SLUR_STATE.STOP, MusicXml.Note.SLUR_POSITION.DOWN), (notes[1].slurState, notes[1].slurPosition));
        // needPrintObject is true unless print-object is "no".
        Assert.Equal((true, false), (notes[0].needPrintObject, notes[2].needPrintObject));
    }

    [Fact]
    public void OmittedOptionalAttributesTakeTheirDefaultsAndOffsetsReadAlikeInEveryCulture()
    {
        // The clef has no number attribute, and there is no key or staves element, so their
        // defaults apply.
        string content = "<attributes><divisions>2</divisions><time><beats>3</beats><beat-type>4</beat-type></time><clef><sign>F</sign><line>4</line></clef></attributes>"
            + "<direction><direction-type><words default-x=\"5.5\" default-y=\"-20.25\">dolce</words></direction-type></direction>"
            + Note("<beam>begin</beam><notations><slur type=\"start\"/></notations>");
        // A cloned invariant culture with comma as the decimal separator. If the offsets were
        // parsed with the current culture, "5.5" would not read as 5.5.
        CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        (comma.NumberFormat.NumberDecimalSeparator, comma.NumberFormat.NumberGroupSeparator) = (",", ".");
        // The culture is swapped only for this test and restored in finally, so later tests run
        // under the original one.
        CultureInfo.CurrentCulture = comma;
        try
        {
            // Measure labels "X1", "1" and "1X" test parsing of numbers that are not plain
            // integers.
            var measures = Read("<measure number=\"X1\">" + content + "</measure><measure number=\"1\"/><measure number=\"1X\"/>").GetPart(1).GetMeasureList();
            // These labels are expected to give measure numbers 0, 1 and 2.
            Assert.Equal(new[] { 0, 1, 2 }, measures.Select(m => m.MeasureNumber));
            // An unnumbered clef is stored as the first clef.
            Assert.Equal(("F", 4), (measures[0].clefs[0].sign, measures[0].clefs[0].line));
            Assert.Equal((5.5f, -20.25f), (measures[0].directionList[0].defaultX, measures[0].directionList[0].defaultY));
            MusicXml.Note note = measures[0].GetNoteList()[0];
            // A slur with no orientation defaults to DOWN, and a beam with no number defaults to
            // 1.
            Assert.Equal((true, MusicXml.Note.SLUR_POSITION.DOWN, 1), (note.hasSlur, note.slurPosition, note.beamNumberList.Single()));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void FineAndDaCapoWords()
    {
        // Fine and D.C. al Fine words, each paired with a sound element.
        string content = Attributes
            + "<direction><direction-type><words>Fine</words></direction-type><sound fine=\"1\"/></direction>"
            + "<direction><direction-type><words>D.C. al Fine</words></direction-type><sound dacapo=\"yes\"/></direction>";
        Measure measure = Read(Measure(1, content)).GetPart(1).GetMeasureList()[0];
        // A direction's type is "words-" followed by a label taken from its text: "Fine" for Fine
        // and "D.C" for D.C. al Fine.
        Assert.Equal(new[] { "words-Fine", "words-D.C" }, measure.directionList.Select(d => d.type));
        Assert.Equal((1, true), (measure.fineMeasure, measure.dacapo));
    }

    [Theory]
    [InlineData("down", -1)]
    [InlineData("up", 1)]
    public void OctaveShiftIsCarriedIntoTheNextMeasuresUntilItStops(string type, int shift)
    {
        // type "down" or "up" starts an 8va shift in measure 1; the stop comes in measure 3.
        string start = "<direction><direction-type><octave-shift type=\"" + type + "\" size=\"8\"/></direction-type></direction>";
        string stop = "<direction><direction-type><octave-shift type=\"stop\" size=\"8\"/></direction-type></direction>";
        var measures = Read(Measure(1, Attributes + start) + Measure(2, "") + Measure(3, stop) + Measure(4, "") + Measure(5, ""))
            .GetPart(1).GetMeasureList();
        // Measures 1 to 3 carry the shift (-1 for down, +1 for up), including the stopping
        // measure; measures 4 and 5 carry 0.
        Assert.Equal(new[] { shift, shift, shift, 0, 0 }, measures.Select(m => m.octaveShift));
        // stopOctave is expected to be true for measures 3 and 5 only.
        Assert.Equal(new[] { false, false, true, false, true }, measures.Select(m => m.stopOctave));
    }

    [Fact]
    public void LeftBarlineWithForwardRepeat()
    {
        string barline = "<barline location=\"left\"><bar-style>heavy-light</bar-style><repeat direction=\"forward\"/></barline>";
        // A left barline sets isLeftLocation, with its style and repeat direction kept as strings.
        BarlineInfo info = Read(Measure(1, Attributes + barline)).GetPart(1).GetMeasureList()[0].barlineInfo;
        Assert.Equal((true, "heavy-light", "forward"), (info.isLeftLocation, info.barStyle, info.repeatString));
        // A measure with no barline element gets the regular bar style.
        Assert.Equal(BarLineType.Regular, Read(Measure(1, Attributes)).GetPart(1).GetMeasureList()[0].barlineInfo.barStyle);
    }

    [Theory]
    [InlineData(2, "half", "8")]
    [InlineData(3, "whole", "12")]
    [InlineData(4, "whole", "16")]
    public void DefaultMeasureHoldsOneRestOfTheWholeMeasure(int beats, string type, string duration)
    {
        // A measure built from number 7, beats and beat type 4 holds a single rest. Its duration
        // is 4 per beat: 2 beats give "8" as a half, 3 give "12" and 4 give "16", both as whole.
        MusicXml.Note rest = new Measure(7, beats, 4).GetNoteList().Single();
        // The generated rest is on staff "1" and carries the measure's number.
        Assert.Equal((true, type, duration, "1", 7), (rest.isRest, rest.type, rest.duration, rest.staff, rest.measureNumber));
    }

    [Fact]
    public void RenumberingAMeasureRenumbersItsNotes()
    {
        Measure measure = Read(Measure(1, Attributes + Note("") + Note(""))).GetPart(1).GetMeasureList()[0];
        // Setting MeasureNumber is expected to update the number on every note in the measure, not
        // only on the measure itself.
        measure.MeasureNumber = 9;
        Assert.Equal(9, measure.GetMeasureNumber());
        Assert.All(measure.GetNoteList(), n => Assert.Equal(9, n.measureNumber));
    }
}
