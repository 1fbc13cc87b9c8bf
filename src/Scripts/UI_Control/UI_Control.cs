/*
 * Reads the MusicXML file at musicXmlPath when the scene starts, parses it into a Score and draws
 * it with the given prefabs, then resizes the scene object named "scrollContent" to fit the
 * drawing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using MusicXml;
using ScoreDrawing;

public class UI_Control : MonoBehaviour {
    public string musicXmlPath;
    public Canvas canvas;
    public List<GameObject> notePrefabs;
    public bool practiceMode = false;

    // Use this for initialization
    void Start () {
        Score score = new Score(File.ReadAllText(musicXmlPath));
        DrawScrore drawScrore = new DrawScrore(score, canvas, notePrefabs);
        RectTransform content = GameObject.Find("scrollContent").GetComponent<RectTransform>();
        Vector2 startPos = new Vector2(100, -150);
        // Practice mode takes both dimensions from the single-line drawing; otherwise only the
        // height comes from Draw and the current width is kept.
        if (practiceMode)
            content.sizeDelta = drawScrore.DrawInSingleLine(startPos);
        else
            content.sizeDelta = new Vector2(content.sizeDelta.x, drawScrore.Draw(startPos));
	}

    // Update is called once per frame
    void Update () {
	
	}

    
    public void onCLick()
    {
        Debug.Log("sdfsdfsdfdsfdf");
    }


    
}
