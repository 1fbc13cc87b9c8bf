/*
 * Draws one musical note or rest from a parsed MusicXml note by switching child parts (head, stem,
 * tail, accidentals, dots, cursor overlays) on and setting their sprites and colours. Every public
 * method branches on imageMode: when it is true the parts are UI Image components, otherwise
 * SpriteRenderer components. SetImageMode therefore has to run before the drawing and colouring
 * methods. SetNoteAppearance builds the glyph, then SetDot, SetCursor and the colour setters
 * adjust the same children. GetStemPointOffset returns a fixed stem tip offset that depends only
 * on stem direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MusicXml;
using UnityEngine.UI;
public class NoteControl : MonoBehaviour
{
    /// <summary>
    /// Child parts switched by the methods below. Each is read with GetComponent for an Image in
    /// image mode or a SpriteRenderer otherwise, with no null check, so the matching component has
    /// to be present.
    /// </summary>
    public GameObject rest;
    public GameObject noteHead;
    public GameObject stemUp;
    public GameObject stemDown;
    public GameObject tailUp;
    public GameObject tailDown;
    /// <summary>
    /// Cursor overlays used by SetCursor, one for each stem side.
    /// </summary>
    public GameObject highLightUp;
    public GameObject highLightDown;
    public GameObject sharp;
    public GameObject flat;
    public GameObject natural;
    /// <summary>
    /// Dot positions used by SetDot: up for 1, down for -1, normal for any other value.
    /// </summary>
    public GameObject pointNormal;
    public GameObject pointUp;
    public GameObject pointDown;
    /// <summary>
    /// Selects the UI Image path (true) or the SpriteRenderer path (false) in every method; it
    /// defaults to the sprite path.
    /// </summary>
    public bool imageMode = false;
    public void SetImageMode(bool isImageMode = false)
    {
        imageMode = isImageMode;
    }
    /// <summary>
    /// Sets the note's look from its type, stem direction and accidental; fifths is compared as a
    /// string with note.alter. The hide flags suppress the whole object, the stem, the tail or the
    /// accidentals. Apart from the head of a rest, parts are only switched on here and never off,
    /// so a reused object keeps any part enabled by an earlier call.
    /// </summary>
    public void SetNoteAppearance(MusicXml.Note note, string fifths, bool hide = false, bool hideStem = false, bool hideTail = false, bool hideAccidental = false)
    {
        // Image path: every part is a UI Image, and a final loop paints each visible one black.
        if (imageMode == true)
        {
            // Collected before any part is switched on, with inactive children included, so parts
            // enabled below are still in this array for the final black-colouring pass.
            Image[] l_components = gameObject.GetComponentsInChildren<Image>(true);
            Image image;
            // Rests: the rest child gets a sprite chosen by note.type and the note head is hidden.
            if (note.isRest)
            {
                // Hiding deactivates the whole note object and returns early, skipping every later
                // step including the colour pass.
                if (hide == true)
                {
                    gameObject.SetActive(false);
                    return;
                }
                image = rest.GetComponent<Image>();
                if (note.type == "whole")
                {
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/休止符");
                    // In image mode only the whole and half rest sprites are resized to their
                    // native size.
                    image.SetNativeSize();
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "half")
                {
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/休止符");
                    image.SetNativeSize();
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "eighth")
                {
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/八分休止符");
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "16th")
                {
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/十六分休止符");
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "32nd")
                {
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/三十二分休止符");
                    noteHead.gameObject.SetActive(false);
                }
                else
                {
                    // Any other type, including "quarter" or an unrecognised string, falls through
                    // to this rest sprite.
                    image.gameObject.SetActive(true);
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/四分休止符");
                    noteHead.gameObject.SetActive(false);
                }
            }
            else
            {
                if (hide == true)
                {
                    gameObject.SetActive(false);
                    return;
                }
                // Only the whole and half heads get a new sprite; every other type keeps the head
                // sprite already on the object.
                image = noteHead.GetComponent<Image>();
                if (note.type == "whole")
                {
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/全音符");
                }
                else if (note.type == "half")
                {
                    image.sprite = Resources.Load<Sprite>("Texture/Notes/二分音符符头");
                    // Any direction other than UP, including NONE, draws the downward stem.
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        Debug.Log("stem up = " + stemUp.GetType() + stemUp);
                        stemUp.gameObject.SetActive(!hideStem);
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                    }
                }
                else if (note.type == "quarter")
                {
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                    }
                }
                else if (note.type == "eighth")
                {
                    // Eighth tails keep the tail sprite already assigned, while 16th and shorter
                    // values replace it.
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                        tailUp.gameObject.SetActive(!hideTail);
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                        tailDown.gameObject.SetActive(!hideTail);
                    }
                }
                else if (note.type == "16th")
                {
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                        tailUp.gameObject.SetActive(!hideTail);
                        // The tail sprite is only swapped when the tail is shown.
                        if (!hideTail)
                            tailUp.GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/Notes/十六分音符符尾");
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                        tailDown.gameObject.SetActive(!hideTail);
                        if (!hideTail)
                            tailDown.GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/Notes/十六分音符符尾");
                    }
                }
                else
                {
                    // Every type not matched above, for example "32nd" or "64th", gets the 32nd
                    // tail sprite.
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                        tailUp.gameObject.SetActive(!hideTail);
                        if (!hideTail)
                            tailUp.GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/Notes/三十二分音符符尾");
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                        tailDown.gameObject.SetActive(!hideTail);
                        if (!hideTail)
                            tailDown.GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/Notes/三十二分音符符尾");
                    }
                }

                if (!hideAccidental)
                {

                    // A sharp or flat is drawn only when alter differs from fifths as strings and
                    // an accidental is set. For example, fifths "0", alter "1" and accidental
                    // "sharp" shows the sharp, while fifths "1" with alter "1" shows nothing.
                    // Alter values other than "1" and "-1" draw nothing here.
                    if ((!note.alter.Equals(fifths)) && note.accidental != "")
                    {
                        if (note.alter == "1")
                        {
                            sharp.gameObject.SetActive(true);
                        }
                        else if (note.alter == "-1")
                        {
                            flat.gameObject.SetActive(true);
                        }
                    }
                    // The natural sign is tested on its own, independent of alter and fifths.
                    if (note.accidental == "natural")
                    {
                        natural.gameObject.SetActive(true);
                    }
                }
            }
             // IsActive skips children that are still switched off, so only the parts that are
             // shown turn black.
             foreach (var obj in l_components)
            {
                if (obj.IsActive() == true)
                    obj.color = Color.black;
            }
        }
        else {
            // Sprite path: same decisions as the image path, but each part's SpriteRenderer is
            // used, sprites are never resized and no colour pass runs.
            SpriteRenderer renderer;
            if (note.isRest)
            {
                if (hide == true)
                {
                    gameObject.SetActive(false);
                    return;
                }
                // Here the rest object itself is activated before its sprite is set.
                if (note.type == "whole")
                {
                    rest.SetActive(true);
                    renderer = rest.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/休止符");
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "half")
                {
                    rest.SetActive(true);
                    renderer = rest.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/休止符");
                    // The half rest is lowered by the sprite's rect.y, measured from its current
                    // local position.
                    Vector3 pos = rest.transform.localPosition;
                    pos.y = pos.y - renderer.sprite.rect.y;
                    rest.transform.localPosition = pos;
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "eighth")
                {
                    rest.SetActive(true);
                    renderer = rest.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/八分休止符");
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "16th")
                {
                    rest.SetActive(true);
                    renderer = rest.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/十六分休止符");
                    noteHead.gameObject.SetActive(false);
                }
                else if (note.type == "32nd")
                {
                    rest.SetActive(true);
                    renderer = rest.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/三十二分休止符");
                    noteHead.gameObject.SetActive(false);
                }
                else
                {
                    rest.SetActive(true);
                    renderer = rest.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/四分休止符");
                    noteHead.gameObject.SetActive(false);
                }
            }
            else
            {
                if (hide == true)
                {
                    gameObject.SetActive(false);
                    return;
                }
                // As in image mode, only whole and half notes change the head sprite.
                if (note.type == "whole")
                {
                    renderer = noteHead.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/全音符");
                }
                else if (note.type == "half")
                {
                    renderer = noteHead.GetComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("Texture/Notes/二分音符符头");
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                    }
                }
                else if (note.type == "quarter")
                {
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                    }
                }
                else if (note.type == "eighth")
                {
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                        tailUp.gameObject.SetActive(!hideTail);
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                        tailDown.gameObject.SetActive(!hideTail);
                    }
                }
                else if (note.type == "16th")
                {

                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                        tailUp.gameObject.SetActive(!hideTail);
                        if (!hideTail) {
                            renderer = tailUp.GetComponent<SpriteRenderer>();
                            renderer.sprite = Resources.Load<Sprite>("Texture/Notes/十六分音符符尾");
                        }
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                        tailDown.gameObject.SetActive(!hideTail);
                        if (!hideTail)
                        {
                            renderer = tailDown.GetComponent<SpriteRenderer>();
                            renderer.sprite = Resources.Load<Sprite>("Texture/Notes/十六分音符符尾");
                        }
                    }
                }
                else
                {
                    if (note.stem.GetDirection() == STEM_DIRECTION.UP)
                    {
                        stemUp.gameObject.SetActive(!hideStem);
                        tailUp.gameObject.SetActive(!hideTail);
                        if (!hideTail)
                        {
                            renderer = tailUp.GetComponent<SpriteRenderer>();
                            renderer.sprite = Resources.Load<Sprite>("Texture/Notes/三十二分音符符尾");
                        }
                    }
                    else
                    {
                        stemDown.gameObject.SetActive(!hideStem);
                        tailDown.gameObject.SetActive(!hideTail);
                        if (!hideTail)
                        {
                            renderer = tailDown.GetComponent<SpriteRenderer>();
                            renderer.sprite = Resources.Load<Sprite>("Texture/Notes/三十二分音符符尾");
                        }
                    }
                }

                // Same accidental rules as the image path: a sharp or flat needs alter to differ
                // from fifths and a set accidental, and the natural is tested separately.
                if (!hideAccidental)
                {

                    if ((!note.alter.Equals(fifths)) && note.accidental != "")
                    {
                        if (note.alter == "1")
                        {
                            sharp.gameObject.SetActive(true);
                        }
                        else if (note.alter == "-1")
                        {
                            flat.gameObject.SetActive(true);
                        }
                    }
                    if (note.accidental == "natural")
                    {
                        natural.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns (8, 30, 0) for an UP stem and (-8, -30, 0) otherwise, so NONE is treated like DOWN.
    /// The result does not depend on imageMode.
    /// </summary>
    public Vector3 GetStemPointOffset(MusicXml.Note note)
    {
        Vector3 res;
        if (note.stem.GetDirection() == STEM_DIRECTION.UP)
        {
            res = new Vector3(8f, 30f, 0);
        }
        else
        {
            res = new Vector3(-8f, -30f, 0);
        }
        return res;
    }
    /// <summary>
    /// Shows one dot and colours it black. 1 selects pointUp, -1 selects pointDown, and any other
    /// value, including the default 0, selects pointNormal. Dots shown earlier stay on.
    /// </summary>
    public void SetDot(int position = 0)
    {
        if (imageMode == true) { 
        if (position == 1)
        {
            pointUp.SetActive(true);
            pointUp.GetComponent<Image>().color = Color.black;
        }
        else if (position == -1)
        {
            pointDown.SetActive(true);
            pointDown.GetComponent<Image>().color = Color.black;
        }
        else
        {
            pointNormal.SetActive(true);
            pointNormal.GetComponent<Image>().color = Color.black;
        }
        }
        else
        {
            if (position == 1)
            {
                pointUp.SetActive(true);
                pointUp.GetComponent<SpriteRenderer>().color = Color.black;
            }
            else if (position == -1)
            {
                pointDown.SetActive(true);
                pointDown.GetComponent<SpriteRenderer>().color = Color.black;
            }
            else
            {
                pointNormal.SetActive(true);
                pointNormal.GetComponent<SpriteRenderer>().color = Color.black;
            }
        }
    }

    /// <summary>
    /// Colours the note green (RGB 127, 193, 7). In image mode only active Image children change;
    /// in sprite mode every SpriteRenderer that GetComponentsInChildren returns changes.
    /// </summary>
    public void SetHighLightColor() {
        if (imageMode == true)
        {
            Image[] imageComponents = gameObject.GetComponentsInChildren<Image>();
            foreach (var obj in imageComponents)
            {
                if (obj.IsActive() == true)
                    obj.color = new Color32(127, 193, 7, 255);
            }
        }
        else
        {
            SpriteRenderer[] sRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var renderer in sRenderers)
            {
                renderer.color = new Color32(127, 193, 7, 255);
            }
        }
    }
    /// <summary>
    /// Same pattern as SetHighLightColor, using red (RGB 255, 69, 69).
    /// </summary>
    public void SetFaultColor()
    {
        if (imageMode == true)
        {
            Image[] imageComponents = gameObject.GetComponentsInChildren<Image>();
            foreach (var obj in imageComponents)
            {
                if (obj.IsActive() == true)
                    obj.color = new Color32(255, 69, 69, 255);
            }
        }
        else
        {
            SpriteRenderer[] sRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var renderer in sRenderers)
            {
                renderer.color = new Color32(255, 69, 69, 255);
            }
        }
    }

    /// <summary>
    /// Same pattern as SetHighLightColor, using cyan.
    /// </summary>
    public void SetPreColor()
    {
        if (imageMode == true)
        {
            Image[] imageComponents = gameObject.GetComponentsInChildren<Image>();
            foreach (var obj in imageComponents)
            {
                if (obj.IsActive() == true)
                    obj.color = Color.cyan;
            }
        }
        else
        {
            SpriteRenderer[] sRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var renderer in sRenderers)
            {
                renderer.color = Color.cyan;
            }
        }
    }

    /// <summary>
    /// Same pattern, restoring black, which is the colour SetNoteAppearance leaves on visible parts
    /// in image mode.
    /// </summary>
    public void SetNormalColor()
    {
        if (imageMode == true)
        {
            Image[] imageComponents = gameObject.GetComponentsInChildren<Image>();
            foreach (var obj in imageComponents)
            {
                if (obj.IsActive() == true)
                    obj.color = Color.black;
            }
        }
        else
        {
            SpriteRenderer[] sRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var renderer in sRenderers)
            {
                renderer.color = Color.black;
            }
        }
    }   
    /// <summary>
    /// Shows the cursor overlay on the note's stem side when enable is true and hides it otherwise.
    /// Only DOWN picks the lower overlay, so NONE uses the upper one, unlike the stem drawing,
    /// which treats NONE as down.
    /// </summary>
    public void SetCursor(MusicXml.Note note, bool enable, Color color)
    {
        if (imageMode == true)
        {
            // Both overlays are hidden first so a change of stem side leaves no old overlay on
            // screen.
            highLightUp.gameObject.SetActive(false);
            highLightDown.gameObject.SetActive(false);
            if (note.stem.GetDirection() == STEM_DIRECTION.DOWN)
            {
                // In image mode the alpha is forced to 0.7; the sprite path uses the colour
                // unchanged.
                color.a = 0.7f;
                highLightDown.GetComponent<Image>().color = color;
                highLightDown.gameObject.SetActive(enable);
            }
            else
            {
                color.a = 0.7f;
                highLightUp.GetComponent<Image>().color = color;
                highLightUp.gameObject.SetActive(enable);
            }
        }
        else
        {
            highLightUp.SetActive(false);
            highLightDown.SetActive(false);
            if (note.stem.GetDirection() == STEM_DIRECTION.DOWN)
            {
                highLightDown.GetComponent<SpriteRenderer>().color = color;
                highLightDown.SetActive(enable);
            }
            else
            {
                highLightUp.GetComponent<SpriteRenderer>().color = color;
                highLightUp.SetActive(enable);
            }
        }
    }
    void Update() {
    }
   
}
