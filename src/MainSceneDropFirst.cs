/*
 * Spawns a ball every 0.3 seconds at a random horizontal spot along a fixed row, shows a random
 * digit in a text label, and tints the new ball from that digit. The coroutine started in Start
 * creates each ball and sets ballloaded, and Update then moves the newest ball down every frame.
 * balldrop is the only link between the two, so only the most recent ball is moved.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
 
public class MainSceneDropFirst : MonoBehaviour
{
 

   
    public GameObject ballimage;
    /// <summary>
    /// Points at the newest ball only, because each spawn overwrites it, so earlier balls stop
    /// being moved once a new one appears.
    /// </summary>
    private GameObject balldrop;
    public GameObject ballpos;
    public Image ballcolor;
    public TextMeshProUGUI number;
    int numb;
    bool ballloaded;
    
    /// <summary>
    /// Distance per frame, since DropBallPosition does not scale by Time.deltaTime, so the fall
    /// speed changes with frame rate.
    /// </summary>
    private float dropspeed = 80.0f;
    
    void Start()
    {
        StartCoroutine(DropBall());
    }

    // Update is called once per frame
    void Update()
    {
        // ballloaded is set after the first spawn and never cleared. The null test skips frames
        // where the current ball has been destroyed, because Unity treats destroyed objects as
        // equal to null.
        if (ballloaded == true && balldrop != null)
        {
            DropBallPosition();
        }
    }
   

        public IEnumerator DropBall()
    {
        
        while (true)
        {
            yield return new WaitForSeconds(0.3f);
            // The integer Random.Range excludes its maximum, so x runs from -550 to 549. The
            // parent is moved before instantiating so the new ball appears at that spot.
            ballpos.transform.localPosition = new Vector2(UnityEngine.Random.Range(-550, 550),275);
            balldrop = Instantiate(ballimage, ballpos.transform);
                // Gives 0 to 9 inclusive, so exactly one of the ten branches below colours the
                // ball. For example, numb 4 matches only the numb == 4 test.
                numb = UnityEngine.Random.Range(0, 10);
                number.text = numb.ToString();
                // This random colour goes to the shared number label, not to the ball.
                number.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
                
                if (numb == 0)
                {
                    balldrop.GetComponent<Image>().color = new Color32(173, 216, 230, 255);
                }

                if (numb == 1)
                {
                    balldrop.GetComponent<Image>().color = new Color32(255, 236, 139, 255);
                }

                if (numb == 2)
                {
                    balldrop.GetComponent<Image>().color = new Color32(255, 182, 193, 255);
                }

                if (numb == 3)
                {
                    balldrop.GetComponent<Image>().color = new Color32(255, 218, 185, 255);
                }

                if (numb == 4)
                {
                    balldrop.GetComponent<Image>().color = new Color32(255, 187, 255, 255);
                }

                if (numb == 5)
                {
                    balldrop.GetComponent<Image>().color = new Color32(	240, 230, 140, 255);
                }

                if (numb == 6)
                {
                    balldrop.GetComponent<Image>().color = new Color32(0, 238, 0, 255);
                }

                if (numb == 7)
                {
                    balldrop.GetComponent<Image>().color = new Color32(135, 206, 250, 255);
                }

                if (numb == 8)
                {
                    balldrop.GetComponent<Image>().color = new Color32(238, 238, 0, 255);
                }

                if (numb == 9)
                {
                    balldrop.GetComponent<Image>().color = new Color32(127, 255, 212, 255);
                }
                ballloaded = true;
                

            

            

        }

    }

    void DropBallPosition()
    {

        // Translate uses the ball's own space by default, so "down" follows the ball's rotation.
        balldrop.transform.Translate(Vector2.down * dropspeed);
        
        

    }

  
}
