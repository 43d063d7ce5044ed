/*
 * Spawns falling balls on the menu while it is shown. Update counts frames and about every 45
 * frames picks one of the first six ball prefabs, placing it at an x in -450..449 and y 1000.
 * addNewBall maps that x to one of five lanes; if the lane's latter is idle, the ball gets the
 * lane number and the latter, otherwise it just falls.
 */
using UnityEngine;

public class FmMenu : MonoBehaviour
{
    public FmLatter[] latters;
    public FmBall[] fmBalls;

    private int delayT = 0;

    private bool isShow = true;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!isShow) return;
        if(delayT++ >45)
        {
            delayT -= 45;
            addNewBall();
        }
    }

    public void OnShow()
    {
        isShow = true;
    }

    public void OnHide()
    {
        isShow = false;
    }

    private void addNewBall()
    {
        FmBall ball = Instantiate(fmBalls[Random.Range(0,6)]);

        float pos = -450 + Random.Range(0, 900);
        ball.transform.SetParent(this.transform);
        ball.transform.position = new Vector3(pos, 1000, 0);

        int index = 0;
        if (pos > -330 && pos < -230)
        {
            index = 1;
        }
        else if (pos > -190 && pos < -90)
        {
            index = 2;
        }
        else if (pos > -30 && pos < 50)
        {
            index = 3;
        }
        else if (pos > 70 && pos < 150)
        {
            index = 4;
        }
        else if (pos > 190 && pos < 290)
        {
            index = 5;
        }
        ball.LaterIndex = 0;
        // Lanes are 1-based, so lane n uses latters[n - 1]; x values in the gaps between lane
        // ranges keep index 0.
        if(index>0 && !latters[index-1].isInAction)
        {
            ball.LaterIndex = index;

            ball.latter = latters[index-1];
        }
    }
}
