/*
 * Orbits the camera around whatever collider lies at the main camera's screen centre when the
 * component is enabled. Each frame it rebuilds the rotation from a right-button mouse drag and two
 * pairs of stick axes, then moves the camera a distance of Mathf.Exp(zoom) back from the target
 * along its view direction. Without a target, only the debug label is updated.
 */
using UnityEngine.UI;
using UnityEngine;


public class ExamineCam : MonoBehaviour
{
	Transform Target;
	public LayerMask RaycastHitMask;
	public Text DebugLabel;
	public bool InvertY;

	Quaternion localRotation = Quaternion.identity;
	float zoom = 1f;
	public float controllerZoomSpeed = 1f;
	public float mouseZoomSpeed = 50f;

	public float mouseRotationSensitivity = 0.5f;
	public float controllerRotationSensitivity = 0.5f;

	/// <summary>
	/// Holds the previous frame's mouse position, and is briefly reused inside
	/// GetNewRotationEulerAngles for the drag delta and the drag angles.
	/// </summary>
	Vector3 lastMouse = new Vector3(255, 255, 255);

	public float deadZoneController = 0.1f;

	public string RotationAxisHorizontal1 = "Horizontal";
	public string RotationAxisVertical1 = "Vertical";
	public string RotationAxisHorizontal2 = "RightStickHorizontal";
	public string RotationAxisVertical2 = "RightStickVertical";

	void OnEnable()
	{
		RaycastHit hit = new RaycastHit();
		var r = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
		if (Physics.Raycast(r, out hit))
		{
			Target = hit.collider.transform;
			transform.rotation = Quaternion.LookRotation(Target.position - transform.position, transform.up);
			localRotation = transform.rotation;
			// Zoom is the natural log of the distance, so a distance of 10 gives about 2.30. Equal
			// zoom steps therefore scale the distance by a fixed factor.
			zoom = Mathf.Log(Vector3.Distance(Target.position, transform.position));
		}
		else
		{
			Target = null;
			Debug.LogWarning("no raycast hit");
		}
	}

	void Update()
	{
		if (DebugLabel != null)
		{
			DebugLabel.text = "CurrentCam: ExamineCam (" + (Target == null ? "null" : (Target.parent == null ? "" : Target.parent.name + ".") + Target.name) + ")";
		}
		if (Target == null)
		{
			return;
		}
		localRotation.eulerAngles = GetNewRotationEulerAngles();

		// A positive scroll or Zoom axis lowers zoom, which moves the camera closer.
		zoom -= Time.deltaTime * (mouseZoomSpeed * Input.GetAxis("Mouse ScrollWheel") + controllerZoomSpeed * Input.GetAxis("Zoom"));

		transform.rotation = localRotation;
		transform.position = Target.transform.position - (localRotation * new Vector3(0.0f, 0.0f, Mathf.Exp(zoom)));
	}

	Vector3 GetNewRotationEulerAngles()
	{
		//Calculate mouse rotation
		lastMouse = Input.mousePosition - lastMouse;
		// Vertical mouse motion changes pitch (x) and horizontal motion changes yaw (y), both
		// starting from the camera's current angles.
		lastMouse = new Vector3(transform.eulerAngles.x - lastMouse.y * mouseRotationSensitivity, transform.eulerAngles.y + lastMouse.x * mouseRotationSensitivity, 0);
		Vector3 angles = localRotation.eulerAngles;

		if (Input.GetMouseButton(1))
		{
			angles = lastMouse;
		}
		lastMouse = Input.mousePosition;

		System.Func<float, float> abs = Mathf.Abs;
		// If any one of the four axes passes the dead zone, all four raw values are added in.
		if (abs(Input.GetAxis(RotationAxisHorizontal2)) >= deadZoneController
		    || abs(Input.GetAxis(RotationAxisVertical2)) >= deadZoneController
		    || abs(Input.GetAxis(RotationAxisHorizontal1)) >= deadZoneController
		    || abs(Input.GetAxis(RotationAxisVertical1)) >= deadZoneController)
		{
			angles += Time.deltaTime * controllerRotationSensitivity * new Vector3(
				(InvertY ? -1 : 1) * (Input.GetAxis(RotationAxisVertical2) + Input.GetAxis(RotationAxisVertical1)),
				-Input.GetAxis(RotationAxisHorizontal2) - Input.GetAxis(RotationAxisHorizontal1),
				0f);
		}

		// Roll is cleared so the view never tilts.
		angles.z = 0;

		return angles;
	}
}
