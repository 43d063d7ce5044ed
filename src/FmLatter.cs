/*
 * Plays a latter's reaction to a ball hit. HitDown marks it busy, plays the hit sound and spawns a
 * copy of the baoza animator on it that is destroyed after 0.5 s. It then runs a sequence: hit
 * sprite, ease local y to 340 over 1 s, normal sprite, ease back to 466 over 0.6 s, then clear
 * isInAction. FmMenu checks isInAction so that no new ball targets a busy latter.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FmLatter : MonoBehaviour
{
    public int laterIndex = 0;

    public bool isInAction = false;
    public AudioSource onHitSound;

    public Sprite spNor;
    public Sprite spHit;

    public Animator baoza;

    private Vector3 initPos;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void HitDown()
    {
        isInAction = true;

        Telretor.Sound.Play(onHitSound, 1, 1);

        Animator ballAni = Instantiate(baoza);
        ballAni.speed = 1;
        ballAni.transform.SetParent(this.transform);
        ballAni.transform.position = this.transform.position;

        DOTween.Sequence().AppendCallback(() => {
            Destroy(ballAni.gameObject);
        }).SetDelay(0.5f);

        DOTween.Sequence().AppendCallback(() => {
            this.gameObject.GetComponent<Image>().sprite = spHit;
        }).Append(this.gameObject.transform.DOLocalMoveY(340, 1).SetEase(Ease.OutExpo)).AppendCallback(() =>
        {
            this.gameObject.GetComponent<Image>().sprite = spNor;
        }).Append(this.gameObject.transform.DOLocalMoveY(466, 0.6f).SetEase(Ease.InCubic)).AppendCallback(() =>
        {
            
            isInAction = false;
            this.gameObject.transform.position = new Vector2(this.gameObject.transform.position.x,466); 
        });
    }
}
