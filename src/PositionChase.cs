/// <summary>
/// Makes its object trail a target with smoothing while keeping the offset it had when the chase
/// began. Setting target on an active object, or enabling the component, records that offset. Each
/// LateUpdate eases the object toward target plus offset with SmoothDamp, using smooth as the
/// damping time, and disabling the component snaps it straight to that goal.
/// </summary>
public class PositionChase : global::UnityEngine.MonoBehaviour
{
	private global::UnityEngine.GameObject target_;

	private global::UnityEngine.Vector3 offset_;

	private global::UnityEngine.Vector3 currPos_;

	private float smooth_ = 1f;

	private global::UnityEngine.Vector3 tempVel = global::UnityEngine.Vector3.zero;

	public global::UnityEngine.GameObject target
	{
		set
		{
			target_ = value;
			if (base.enabled && base.gameObject.activeInHierarchy)
			{
				BeginChase();
			}
		}
	}

	public float smooth
	{
		set
		{
			smooth_ = value;
		}
	}

	private void OnEnable()
	{
		BeginChase();
	}

	private void OnDisable()
	{
		if (target_ != null)
		{
			base.gameObject.transform.position = target_.transform.position + offset_;
		}
	}

	private void BeginChase()
	{
		if (target_ != null)
		{
			currPos_ = base.gameObject.transform.position;
			offset_ = currPos_ - target_.transform.position;
		}
	}

	private void LateUpdate()
	{
		if (!(target_ == null))
		{
			global::UnityEngine.Vector3 target = target_.transform.position + offset_;
			currPos_ = global::UnityEngine.Vector3.SmoothDamp(currPos_, target, ref tempVel, smooth_);
			base.gameObject.transform.position = currPos_;
		}
	}
}
