/*
 * Shows the remaining match count and a countdown on a heart sprite, reading Settings each frame
 * and rewriting a label only when its value changes.
 */
using UnityEngine;

public class MatchCounter : MonoBehaviour {
	
	Label livesLabel;
    Sprite heart;

    Label timerLabel;

    /// <summary>
    /// Both start at 0, so a value of 0 causes no rewrite, and the labels keep their initial text.
    /// </summary>
    int matches, time;

	void Start () {
		heart = Sprite.Create (this.transform, new Vector2(1.32f, 1.2f * 1.1f), (Resources.Load("Materials/heart_old") as Material));

        livesLabel = Label.Create (heart.transform, new Vector3(0, -0.06f, -0.1f), "0", 0.1f);
        livesLabel.SetColor(Settings.buttonColor);

        timerLabel = Label.Create (heart.transform, new Vector3(0, -0.5f, -0.1f), " ", 0.09f);
        timerLabel.SetColor(Settings.buttonColor);
        timerLabel.SetAnchor(TextAnchor.LowerCenter);
    }
	void Update () {
	    int _matches = Settings.Matches;
	    int _time = Settings.Matches_time_remain;
        
        if (_matches != matches) {
            matches = _matches;
            livesLabel.SetText(""+matches);
        }
        if (_time != time) {
            time = _time;
            // The timer shows only while fewer than 5 matches remain.
            timerLabel.visible = _matches < 5;
            // Zero-padded mm:ss: 125 s gives 102 and 105, and dropping the first digit gives
            // "02:05".
            timerLabel.SetText((100 + (time/60)).ToString().Remove(0,1) + ":" + (100+time%60).ToString().Remove(0,1));
        }
	}
}
