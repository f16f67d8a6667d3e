/*
 * Shows a short floating text, "+1" by default, with a drop shadow. Over one second it grows from
 * zero scale, rises 0.5 units and fades, then destroys itself. Create stores position, color and
 * text before Start runs, and Start builds both labels from those values.
 */
using UnityEngine;

public class NumberEffect : MonoBehaviour
{

    Label num;
    Label numShadow;
    Vector3 startPosition;
    Color color = Color.black;
    float animationTime = 1;
    
	public static void Create( Vector3 position, Color color, string text = "+1" )
	{
		var self = Utils.Create<NumberEffect>( null, Vector3.zero, "num_effect" );
		self.startPosition = position;
		self.color = color;
		self.text = text;
	}
	
    string text = string.Empty;

    void Start()
    {
        num = Label.Create(transform, new Vector3(0, 0, -0.8f), text, 0.16f, "label");
        num.SetColor(color);
        numShadow = Label.Create(num.transform, new Vector3(0.02f, -0.02f, 0.1f), text, 0.16f, "label");
        numShadow.SetColor(new Color(0.2f, 0.2f, 0.2f, 0.3f));
        num.transform.localPosition = startPosition;
        num.transform.localScale = Vector3.zero;
        animationTime = 1;
    }

    void Update()
    {
        animationTime -= Time.deltaTime;
        if (animationTime < 0)
        {
            animationTime = 0;
            Destroy(gameObject, 0.01f);
        }
        // Alpha is twice the remaining time, so it stays at or above 1 for the first half second.
        // At 0.25 s left, alpha is 0.5, scale 0.75 and the rise 0.375.
        num.SetSharedColor(new Color(color.r, color.g, color.b, animationTime * 2));
        // The shadow fades faster and reaches zero alpha with 0.125 s left.
        numShadow.SetSharedColor(new Color(0, 0, 0, animationTime * 0.8f - 0.1f));
        num.transform.localPosition = startPosition + new Vector3(0, (1 - animationTime) * 0.5f, -1);
        num.transform.localScale = Vector3.one * (1 - animationTime);
    }
}
