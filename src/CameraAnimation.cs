/*
 * Orbits the camera around target: a coroutine drifts yaw, pitch and a distance offset along slow
 * cosine and sine curves, and LateUpdate places the camera from them. Clicking either mouse button
 * toggles the drift, the scroll wheel scales the base distance, and the prev fields let LateUpdate
 * skip frames where nothing changed.
 */
using UnityEngine;
using System.Collections;

public class CameraAnimation : MonoBehaviour {
	public Transform target; //mouse焦点座標

	private float fixedistance; //マウスのスクロールでの可変距離(scale係数)
	private float realdistance = 0.0f; //固定距離+可変距離（カメラアニメーションのパラメータはこちらを利用）
	private float vardistance = 0.0f; //固定距離からのオフセットの可変距離
	private float x = 0.0f; //x座標（y軸角）の変化量
	private float y = 0.0f; //y座標（x軸角）の変化量
	//値のストア変数
	private float prevx = 0.0f;
	private float prevy = 0.0f;
	private float prevd = 0.0f;
	private float prevf = 0.0f;
	[System.NonSerializedAttribute]
	public static bool animating;   

	// Use this for initialization
	public virtual void Start () {
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		fixedistance = 6.0f;
		prevd = realdistance;
		prevf = fixedistance;
		animating = true;
		StartCoroutine(Animate());
	}
	
	// Update is called once per frame
	public virtual void LateUpdate () {
		
		//animation switch
		if (Input.GetMouseButtonDown(0) ||Input.GetMouseButtonDown(1)){
			animating = !animating;
		}

		//fixedistance
		fixedistance += -(Input.GetAxis("Mouse ScrollWheel")*0.4f) * Mathf.Abs(fixedistance);

		//値が変更されたとき
		if (fixedistance!=prevf || realdistance!=prevd || x!=prevx || y!=prevy){
			//値のクランプ
			y = ClampAngle(y, -60, 60);
			x = ClampAngle(x, -60, 60);
			fixedistance = Mathf.Clamp (fixedistance, 2, 10);
			

			//カメラ姿勢の決定
			Quaternion rotation = Quaternion.Euler(y , x, 0);
			// Puts the camera realdistance behind the target along its view direction; with no
			// rotation and distance 6 it sits at the target minus 6 on z.
			Vector3 position = rotation * new Vector3(0, 0, -realdistance) + target.position;
			transform.rotation = rotation;
			transform.position = position;		
		}
		
		//前のフレームの記録
		prevx = x;
		prevy = y;
		prevd = realdistance;
		prevf = fixedistance;
	}
	//角度の制限
	public static float ClampAngle( float angle, float min, float max ) {
		// Wraps by one turn only past ±360, then clamps, so 370 becomes 10 but 300 clamps to 60.
		if ( angle < -360.0F )
			angle += 360.0F;
		if ( angle > 360.0F )
			angle -= 360.0F;
		return Mathf.Clamp( angle, min, max);
	}
	//カメラアニメーションのコルーチン
	public virtual IEnumerator Animate() {
		while (true){
		//アニメーションのステップ
			if(animating){
				//xとy方向の回転を時間の三角関数を使ってカメラの姿勢を更新
				x = Mathf.Lerp (x, 60 * Mathf.Cos(Time.time*0.25f), Time.deltaTime);
				y = Mathf.Lerp (y, 40 * Mathf.Sin(Time.time*0.5f), Time.deltaTime);
				//normal方向の移動も時間の三角関数を使って
				vardistance = Mathf.Lerp(vardistance, 1.5f*Mathf.Cos(Time.time*0.5f), Time.deltaTime);
				//角度の丸め込み
				x = ClampAngle(x, -60, 60);
				y = ClampAngle(y, -60, 60);
			}
			//距離の決定
			realdistance = fixedistance + vardistance;
			yield return null;
		}
	}
}
