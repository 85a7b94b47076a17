/*
 * Shows one subtitle from the current level's cutscene subtitles, looked up once in Start by
 * subtitleIndex, then fades it in, holds it and fades it out. FireNext runs as soon as the text is
 * set, so the chain goes on while the subtitle is on screen.
 */
using UnityEngine;
using System.Collections;

public class TSSubtitle : TSBaseScript {
	
	public int subtitleIndex = 0;
	public float waitTime = 0;
	public AnimationCurve fadeCurve;
    public UILabel subtitleLabel;
	
	// to init
	private SOCutsceneSubtitles cutsceneSubtitles;

    private string textToShow;

	// Use this for initialization
	void Start () {
		cutsceneSubtitles = DialogCenter.GetCutsceneSubtitles();
        textToShow = cutsceneSubtitles.GetText(Application.loadedLevelName, subtitleIndex);
	}
	
	public override void FireAction()
    {
		StartCoroutine(ShowSubtitleAndWait());
	}

    private IEnumerator ShowSubtitleAndWait()
    {
        // The fade in and the fade out each last as long as the curve's last key time, so the hold
        // is shortened by both. Example: a last key at 0.5 with waitTime 4 gives 0.5 in, 3 held
        // and 0.5 out.
        float maxFadeTime = fadeCurve.keys[fadeCurve.length - 1].time * 2f;

        subtitleLabel.text = textToShow;
        // Turns literal backslash-n sequences in the stored text into line breaks.
        subtitleLabel.text = subtitleLabel.text.Replace(@"\n", "\n");
        FireNext();
		
        yield return StartCoroutine(FadeIn());
			
        yield return new WaitForSeconds(waitTime - maxFadeTime);
			
        yield return StartCoroutine(FadeOut());
			
    }
	
	private IEnumerator FadeIn(){
		float fadeTime = fadeCurve.keys[fadeCurve.length-1].time;
		float fadeTimer = 0;
			
		Color alphaColor = subtitleLabel.color;
		while(fadeTimer <= fadeTime){
			alphaColor.a = fadeCurve.Evaluate(fadeTimer);
			subtitleLabel.color = alphaColor;
				
			fadeTimer += Time.deltaTime;
			yield return null;
		}
		
		// The loop's last sample can fall short of the curve's end, so alpha is set to exactly 1
		// here, as FadeOut sets it to 0.
		alphaColor.a = 1;
		subtitleLabel.color = alphaColor;
	}
    private IEnumerator FadeOut(){
		float fadeTime = fadeCurve.keys[fadeCurve.length-1].time;
		float fadeTimer = 0;
			
		Color alphaColor = subtitleLabel.color;
		while(fadeTimer <= fadeTime){
			alphaColor.a = 1 - fadeCurve.Evaluate(fadeTimer);
			subtitleLabel.color = alphaColor;
				
			fadeTimer+= Time.deltaTime;
			yield return null;
		}
		
		alphaColor.a = 0;
		subtitleLabel.color = alphaColor;
	}
	
}
