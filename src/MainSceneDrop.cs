/*
 * Spawns a falling, tinted ball every 1.7 seconds as menu decoration. The DropBall coroutine
 * creates each ball and sets the digit text, and Update moves the newest ball down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class MainSceneDrop : MonoBehaviour
{
	public GameObject ballimage;
	private GameObject balldrop;
	public GameObject ballpos;
	public Image ballcolor;
	public TextMeshProUGUI number;
	private int numb;

	private bool ballloaded;

	/// <summary>
	/// Units moved per frame, so the fall speed depends on frame rate.
	/// </summary>
	private float dropspeed = 10;

	private void Start()
	{
		StartCoroutine(DropBall());
	}

	// Update is called once per frame
	void Update ()
	{
		// Only the newest ball moves. balldrop is replaced at each spawn, so earlier balls stay
		// where they stopped.
		if (ballloaded && balldrop != null)
		{
			DropBallPosition ();
		}	
	}
		
	public IEnumerator DropBall ()
	{
		while (true)
		{
			yield return new WaitForSeconds (1.7f);
			// Random.Range with ints excludes the upper bound, so x runs from -550 to 549. Every
			// ball is a child of ballpos, so moving it also shifts earlier balls sideways.
			ballpos.transform.localPosition = new Vector2 (Random.Range (-550, 550), 275);
			balldrop = Instantiate (ballimage, ballpos.transform);
			// Gives 0 to 9, so exactly one tint branch below runs.
			numb = Random.Range (0, 10);
			number.text = numb.ToString ();
			number.color = new Color (Random.Range(0f,1f), Random.Range(0f,1f), Random.Range(0f,1f));
			if (numb == 0) {
				balldrop.GetComponent<Image> ().color = new Color32 (173, 216, 230, 255);
			} 
			if (numb == 1) {
				balldrop.GetComponent<Image> ().color = new Color32 (255, 236, 139, 255);
			}
			if (numb == 2) {
				balldrop.GetComponent<Image> ().color = new Color32 (255, 182, 193, 255);
			}
			if (numb == 3) {
				balldrop.GetComponent<Image> ().color = new Color32 (255, 218, 185, 255);
			}
			if (numb == 4) {
				balldrop.GetComponent<Image> ().color = new Color32 (255, 187, 255, 255);
			}
			if (numb == 5) {
				balldrop.GetComponent<Image> ().color = new Color32 (240, 230, 140, 255);
			}
			if (numb == 6) {
				balldrop.GetComponent<Image> ().color = new Color32 (0, 238, 0, 255);
			}
			if (numb == 7) {
				balldrop.GetComponent<Image> ().color = new Color32 (135, 206, 250, 255);
			}
			if (numb == 8) {
				balldrop.GetComponent<Image> ().color = new Color32 (238, 238, 0, 255);
			}
			if (numb == 9) {
				balldrop.GetComponent<Image> ().color = new Color32 (127, 255, 212, 255);
			}
			ballloaded = true;
		}
	}


	private void DropBallPosition ()
	{
		balldrop.transform.Translate (Vector2.down * dropspeed);
	}
}
