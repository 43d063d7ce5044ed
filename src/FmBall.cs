/*
 * Moves one falling ball through its end of life: while live, a ball with a nonzero latter index
 * strikes its latter once its y drops below 530, and any ball below 400 fades over 0.2 s and is
 * destroyed. HitLatter clears the live flag so both checks stop, triggers the latter's hit
 * reaction and swaps falling for a slow upward drift. It then plays the animation, fades the ball
 * and destroys it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FmBall : MonoBehaviour
{
    public Animation ani;

    public FmLatter latter;

    /// <summary>
    /// Zero means no target; FmMenu sets 1 to 5 only together with latter, which HitLatter needs.
    /// </summary>
    private int laterIndex = 0;

    public int LaterIndex
    {
        get
        {
            return laterIndex;
        }
        set
        {
            laterIndex = value;
        }
    }
    private bool isLive = true;

    public bool IsLive
    {
        get
        {
            return isLive;
        }
        set
        {
            isLive = value;
        }
    }
    private bool hasHit = false;

    public bool HasHit
    {
        get
        {
            return hasHit;
        }
        set
        {
            hasHit = value;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isLive)
        {
            if (laterIndex > 0)
            {
                if (this.transform.position.y < 530)
                {
                    HitLatter();
                }
            }

            if (this.transform.position.y < 400)
            {
                isLive = false;
                this.gameObject.GetComponent<Image>().DOFade(0f, 0.2f);
                Destroy(this.gameObject, 0.3f);
            }
        }

    }

    public void HitLatter()
    {
        isLive = false;
        hasHit = true;
        laterIndex = 0;

        latter.HitDown();

        this.gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        this.gameObject.GetComponent<Rigidbody2D>().gravityScale = -0.1f;

        DOTween.Sequence().AppendCallback(() =>
        {
            ani.Play();
        }).Append(this.gameObject.GetComponent<Image>().DOFade(0, 0.5f)).AppendCallback(() =>
        {
            Destroy(this.gameObject, 0.6f);
        });
    }
}
