/*
 * Draws a turn timer made of 8 dots on a rotating child plus a seconds label, driven each frame
 * from Update. Show arms it and Update plays a 0.7-second intro, then counts timer up to maxTime,
 * then hides the label and invokes the end action. Stop or StopImmediate end a running timer early
 * without invoking that action and start an outro that shrinks the dots. The ring freezes while a
 * pause menu is open in a local game, and also outside the game interface when is_ingame_only is
 * set.
 */
using UnityEngine;

public class TimerCounter : MonoBehaviour
{
    const float TURN_TIME = 20.0f;
    const float MAX_ANIMATION_TIME = 0.7f;

    Sprite[] sprite;                            //таймерочки
    /// <summary>
    /// Starts just below MAX_ANIMATION_TIME, so the outro runs one short step after Awake and
    /// leaves the dots at scale zero or below.
    /// </summary>
    float endAnimation = 0.69f;
    float startAnimation;
    float maxTime = TURN_TIME;                //отсчет нового шага
    float timer;
    public bool showed = false;
    public bool is_ingame_only = false;
    public bool is_passive = false;
    public bool counting = true;

    Label counterLabel;                        //надпись

    Transform rotation;                        //поворот всего компонента таймера

    Receiver endAction;
    
    int labelTimer = 0;

    void Awake()
    {
        gameObject.layer = 8;
        counterLabel = Label.Create(transform, new Vector3(0.0f, -0.13f, -0.2f), " ", 0.11f, "label");
        counterLabel.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));

        GameObject rotatorObj = new GameObject();
        rotatorObj.name = "rotator";
        rotatorObj.transform.parent = transform;
        rotatorObj.transform.localPosition = Vector3.zero;
        rotatorObj.layer = 8;
        rotation = rotatorObj.transform;

        sprite = new Sprite[8];
        for (int i = 0; i < 8; i++)
        {
            Material material = new Material((Resources.Load("Materials/checker") as Material));
            material.color = Color.white;
            // Dots sit at radius 0.5 around the rotator, 45 degrees apart, and start at scale
            // zero.
            sprite[i] = Sprite.Create(rotation.transform, Quaternion.Euler(0.0f, 0.0f, i * 45.0f) * new Vector3(0.0f, 0.5f, -0.2f), Vector2.one * 0.25f, material, "sprite");
            sprite[i].transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Does not reset endAnimation, so after the count ends normally the outro runs only if
    /// endAnimation is still below MAX_ANIMATION_TIME.
    /// </summary>
    public void Show(Receiver newAction, float time = TURN_TIME, float currentTime = 0)
    {
        maxTime = time;
        timer = currentTime;
        startAnimation = 0;
        endAction = newAction;
        showed = true;
    }

    public void Stop()
    {
        if (showed)
        {
            showed = false;
            // The outro skips the part matching the elapsed share: stopping at 10 of 20 seconds
            // sets endAnimation to 0.35, leaving 0.35 seconds of outro. A negative currentTime
            // from Show is caught below.
            endAnimation = timer / maxTime * MAX_ANIMATION_TIME;
            timer = maxTime;
            if (endAnimation < 0) endAnimation = 0.001f;
        }
    }

    public void StopImmediate()
    {
        if (showed)
        {
            Stop();
            counterLabel.SetSharedColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
            // Jumps past the outro and sets every dot to scale -1 in one step.
            endAnimation = MAX_ANIMATION_TIME;
            for (int i = 0; i < 8; i++) sprite[i].transform.localScale = -Vector3.one;
        }
    }

    void Update()
    {
        // A pause menu in a local game freezes the timer entirely, outro included.
        if (Interface.currentInterface != null && Interface.currentInterface is InterfacePauseMenu && GmMaster.isGameLocal) return;
        if (showed)
        {
            if (is_ingame_only && (Interface.currentInterface == null || !(Interface.currentInterface is InterfaceGame)))
            {
                return;
            }
            if (Mathf.Floor(maxTime - timer) + 1 != labelTimer && counting)
            {
                // Seconds left rounded down plus one: maxTime 20 and timer 0.5 show 20, and timer
                // 0 shows 21.
                labelTimer = (int)Mathf.Floor(maxTime - timer) + 1;
                counterLabel.SetText(labelTimer.ToString());
                // Only values 10 to 19 get the leftward offset.
                if (labelTimer > 9 && labelTimer < 20)
                {
                    counterLabel.transform.localPosition = new Vector3(-0.03f, -0.13f, -0.2f);
                }
                else
                {
                    counterLabel.transform.localPosition = new Vector3(0f, -0.13f, -0.2f);
                }
            }

            if (startAnimation < MAX_ANIMATION_TIME)
            {
                startAnimation += Time.deltaTime;
                if (startAnimation > MAX_ANIMATION_TIME) startAnimation = MAX_ANIMATION_TIME;
                // Over the intro the ring makes one full turn from -22.5 degrees while the label
                // fades in.
                rotation.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -startAnimation / MAX_ANIMATION_TIME * 360.0f - 22.5f);

                for (int i = 0; i < 8; i++)
                {
                    // Dots grow one after another, an eighth of the intro apart; values past 6
                    // fold back down.
                    float scale = (startAnimation / MAX_ANIMATION_TIME * 8.0f - i + (1.0f / 6.0f)) % 8.0f;
                    if (scale > 6) scale = (7.0f + 1.0f / 6.0f) - scale; //начало шестого спрайта по истечении времени, чтобы добиться эффекта убавления спрайтов
                    if (scale > 1) scale = 1;
                    sprite[i].transform.localScale = Vector3.one * scale;
                }
				counterLabel.SetSharedColor(new Color(1.0f, 1.0f, 1.0f, startAnimation / MAX_ANIMATION_TIME));
            }
            else
            if (timer < maxTime)
            {
                timer += Time.deltaTime;
                if (timer > maxTime) timer = maxTime;

                for (int i = 0; i < 8; i++)
                {
                    // C# % keeps the sign of the left side, so a dot's value goes negative once
                    // fewer than 7 - i seconds remain. Values in (6, 8) shrink a dot over about
                    // 1.17 seconds, and values below 0.25 grow it four times faster, so dots blink
                    // out one second apart.
                    float scale = (maxTime - timer - (7 - i)) % 8;
                    if (scale > 6)
                    {
                        scale = (7.0f + 1.0f / 6.0f) - scale;
                        if (scale > 1) scale = 1;
                    }
                    else
                    {
                        scale *= 4;
                        if (scale > 1) scale = 1;
                    }
                    sprite[i].transform.localScale = Vector3.one * scale;
                }                
                // Turns 45 degrees, one dot spacing, per second.
                rotation.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -timer * (360.0f / 8.0f) - 360.0f / 8.0f * 2.0f - 22.5f);
            }
            else
            {
                counterLabel.SetSharedColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
                showed = false;
                // Cleared after the call so the action fires once per Show.
                if (endAction != null) { endAction.Invoke(); endAction = null; }
            }
        }
        else
        if (endAnimation < MAX_ANIMATION_TIME)
        {
            endAnimation += Time.deltaTime;
            if (endAnimation > MAX_ANIMATION_TIME) endAnimation = MAX_ANIMATION_TIME;

            for (int i = 0; i < 8; i++)
            {
                // Dot i reaches zero when the outro is (i + 1)/8 done, so index 0 vanishes first
                // and 7 last.
                float scale = (1.0f - endAnimation / MAX_ANIMATION_TIME) * 8.0f - (7 - i);
                if (scale > 1) scale = 1;
                sprite[i].transform.localScale = Vector3.one * scale;
            }

            rotation.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -endAnimation / MAX_ANIMATION_TIME * 360.0f + 360.0f / 8.0f);
            counterLabel.SetSharedColor(new Color(1.0f, 1.0f, 1.0f, 1.0f - endAnimation / MAX_ANIMATION_TIME));
		}
    }
}
