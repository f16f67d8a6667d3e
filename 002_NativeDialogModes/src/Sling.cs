/*
 * Creates a thin line sprite from the sling material under this object in Awake and lets callers
 * recolour it; slingTransform is reassigned to this object's own transform on wake.
 */
using UnityEngine;

public class Sling : MonoBehaviour
{
    private const float springHeight = 0.16f; //высота лучей

    private Sprite springLine;          //пружинка
    public Transform slingTransform;    //поворотка пружинки

    void Awake()
    {
        slingTransform = transform;

        springLine = Sprite.Create(transform, new Vector2(springHeight, 1.0f), new Material((Resources.Load("Materials/sling") as Material)), "sprite");
        springLine.SetPivot(0.5f, 0.0f);
    }

    public void SetColor(Color color)
    {
        springLine.SetColor(color);
    }

    void Update()
    {

    }
}
