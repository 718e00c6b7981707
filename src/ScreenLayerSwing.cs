/*
 * Moves child layers with device tilt. Start records every child except "Main Camera" with its
 * starting local position. Each Update writes the accelerometer into a 10-slot ring and takes the
 * mean of the newest five minus the mean of the oldest five as the tilt change. That change,
 * scaled by offsetSensitive and frame time, adds to a shared offset that decays 5% a frame and
 * stays within -1 to 1. Each layer then sits at its start plus offset times its layerScales entry
 * times margin.
 */
using UnityEngine;

public class ScreenLayerSwing : MonoBehaviour
{
	private class LayerData
	{
		public GameObject obj;

		public Vector3 pos;
	}

	/// <summary>
	/// Entry i belongs to the i-th recorded layer, and 0 keeps that layer still.
	/// </summary>
	public float[] layerScales = new float[]
	{
		0.3f,
		0f,
		0.1f,
		0.1f,
		0f,
		0f
	};

	public Vector2 margin = new Vector2(1.2f, 1.2f);

	private Vector2 offsetPos = Vector2.zero;

	public Vector2 offsetSensitive = new Vector2(10f, 8f);

	private Vector2 frameAcc = Vector2.zero;

	private const int MaxHistory = 10;

	private Vector3[] frameAccHistory = new Vector3[10];

	private ScreenLayerSwing.LayerData[] layers;

	public bool InvertAcc;

	private int currHistoryIndex;

	private void Start()
	{
		int childCount = base.gameObject.transform.GetChildCount();
		if (childCount > 0)
		{
			this.layers = new ScreenLayerSwing.LayerData[childCount];
		}
		int num = 0;
		for (int i = 0; i < childCount; i++)
		{
			GameObject gameObject = base.gameObject.transform.GetChild(i).gameObject;
			// Skipped children leave trailing null slots, which UpdateLayers passes over.
			if (!(gameObject.name == "Main Camera"))
			{
				this.layers[num] = new ScreenLayerSwing.LayerData();
				this.layers[num].obj = gameObject;
				this.layers[num].pos = gameObject.transform.localPosition;
				num++;
			}
		}
		for (int j = 0; j < 10; j++)
		{
			this.frameAccHistory[j] = Vector3.zero;
		}
	}

	private void Update()
	{
		this.offsetPos *= 0.95f;
		this.currHistoryIndex++;
		this.frameAccHistory[this.currHistoryIndex % 10] = Input.acceleration;
		int num = 5;
		Vector3 a = Vector3.zero;
		for (int i = 0; i < num; i++)
		{
			// Reads slots index down to index-4 modulo 10; the next loop reads index+1 to index+5,
			// the five oldest.
			a += this.frameAccHistory[(this.currHistoryIndex + 10 - i) % 10];
		}
		a /= (float)num;
		Vector3 b = Vector3.zero;
		for (int j = 0; j < num; j++)
		{
			b += this.frameAccHistory[(this.currHistoryIndex + j + 1) % 10];
		}
		b /= (float)num;
		Vector3 vector = a - b;
		if (this.InvertAcc)
		{
			// InvertAcc swaps the device axes, with y negated in both branches.
			this.frameAcc.x = vector.y;
			this.frameAcc.y = -vector.x;
		}
		else
		{
			this.frameAcc.x = vector.x;
			this.frameAcc.y = -vector.y;
		}
		this.frameAcc.Scale(this.offsetSensitive);
		this.offsetPos += this.frameAcc * Time.deltaTime;
		this.offsetPos.x = Mathf.Clamp(this.offsetPos.x, -1f, 1f);
		this.offsetPos.y = Mathf.Clamp(this.offsetPos.y, -1f, 1f);
		this.UpdateLayers();
	}

	private void UpdateLayers()
	{
		for (int i = 0; i < this.layers.Length; i++)
		{
			if (this.layers[i] != null)
			{
				Vector3 a = Vector3.zero;
				// For example, offset x 0.5, scale 0.3 and margin 1.2 move the layer 0.18 along x.
				a.x = this.offsetPos.x * this.layerScales[i] * this.margin.x;
				a.y = this.offsetPos.y * this.layerScales[i] * this.margin.y;
				this.layers[i].obj.transform.localPosition = this.layers[i].pos + a;
			}
		}
	}
}
