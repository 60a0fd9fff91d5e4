/*
 * Highlights the object under the mouse: Update eases the first material's colour toward white
 * while the pointer is over it and back to the colour cached in Start afterwards, and each entry
 * also spins the object one full turn.
 */
using UnityEngine;
using System.Collections;

public class LetterAnimation : MonoBehaviour {
	Color origcolor;
	MeshRenderer myMR;
	bool illum = false;
	// Use this for initialization
	public virtual void Start () {
		myMR = GetComponent<MeshRenderer>();
		origcolor = myMR.materials[0].color;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		//点灯するなら
		if (illum) {
			myMR.materials[0].color = Color.Lerp (myMR.materials[0].color,Color.white, Time.deltaTime * 5.0f);
		//さもなくば消灯
		} else {
			if(myMR.materials[0].color!=origcolor) myMR.materials[0].color = Color.Lerp (myMR.materials[0].color,origcolor, Time.deltaTime * 5.0f);
		}
	}

	public virtual void OnMouseEnter (){
		//点灯を有効に
		illum = true;
		StartCoroutine(Animate());
	}
	
	public virtual void OnMouseExit (){
		//点灯を無効に
		illum = false;
	}
	
	public virtual IEnumerator Animate() {
		// 180 frames of 2 degrees make 360; each new entry starts another spin alongside any
		// unfinished one.
		for (int i = 0; i < 180; i++) {
			transform.Rotate(Vector3.up * 2, Space.World);
			yield return null;
		}
	}
}
