using UnityEngine.UI;
using UnityEngine;

public class FlyCam : MonoBehaviour
{
    /*
    EDITOR CONTROLS:
    R, joystick button 2: reset camera to startup position

    FLYCAM CONTROLS:
    set mouseRotationSensitivity or controllerRotationSensitivity to 0 to disable corresponding camera turning type (should be obvious)
    Hold left shift to speed up movement
    Hold space to keep the current height
    Hold right click and move the mouse OR move right joystick to look around
    
    Movement: WASD
    Horizontal movement: left joystick
    */

    /* camera position and rotation when scene loads */
    public Vector3 startPosition;
    public Quaternion startRotation;

   
    public Texture TargetTexture;
    public Text DebugLabel;
    public bool InvertY;
    public float mainSpeed = 50.0f; //regular speed
    private float shiftAdd = 250.0f; //multiplied by how long shift is held.  Basically running
    private float maxShift = 1000.0f; //Maximum speed when holdin gshift
    public float mouseRotationSensitivity = 0.5f;
    public float controllerRotationSensitivity = 0.5f;
    private Vector3 lastMouse = new Vector3(255, 255, 255); //kind of in the middle of the screen, rather than at the top (play)
    private float totalRun = 1.0f;
    public float deadZoneController = 0.1f; //joystick deadzone to prevent camera from moving a bit even if the controller's not used
    public string MovementAxisHorizontal = "Horizontal";
    public string MovementAxisVertical = "Vertical";
    public string RotationAxisHorizontal = "RightStickHorizontal";
    public string RotationAxisVertical = "RightStickVertical";

    void Awake()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    void Update()
    {
        if (DebugLabel != null)
        {
            DebugLabel.text = "CurrentCam: " + "FlyCam";
        }
        lastMouse = Input.mousePosition - lastMouse;
        lastMouse = new Vector3(-lastMouse.y * mouseRotationSensitivity, lastMouse.x * mouseRotationSensitivity, 0);
        lastMouse = new Vector3(transform.eulerAngles.x + lastMouse.x, transform.eulerAngles.y + lastMouse.y, 0);

        Vector3 rotVector = transform.eulerAngles;
        if (Input.GetMouseButton(1))
            rotVector = lastMouse;
        lastMouse = Input.mousePosition;
        if (Mathf.Abs(Input.GetAxis(RotationAxisHorizontal)) >= deadZoneController || Mathf.Abs(Input.GetAxis(RotationAxisVertical)) >= deadZoneController)
            rotVector += Time.deltaTime * controllerRotationSensitivity * new Vector3(Input.GetAxis(RotationAxisVertical) * (InvertY ? -1 : 1), Input.GetAxis(RotationAxisHorizontal), 0);
        rotVector.z = 0;
        transform.eulerAngles = rotVector;

        Vector3 p = GetBaseInput();
        if (Input.GetKey(KeyCode.LeftShift))
        {
            totalRun += Time.deltaTime;
            p = p * totalRun * shiftAdd;
            p.x = Mathf.Clamp(p.x, -maxShift, maxShift);
            p.y = Mathf.Clamp(p.y, -maxShift, maxShift);
            p.z = Mathf.Clamp(p.z, -maxShift, maxShift);
        }
        else
        {
            totalRun = Mathf.Clamp(totalRun * 0.5f, 1f, 1000f);
            p = p * mainSpeed;
        }

        p = p * Time.deltaTime;
        Vector3 newPosition = transform.position;
        if (Input.GetKey(KeyCode.Space))
        { //If player wants to move on X and Z axis only
            transform.Translate(p);
            newPosition.x = transform.position.x;
            newPosition.z = transform.position.z;
            transform.position = newPosition;
        }
        else
        {
            transform.Translate(p);
        }

        if (Input.GetKeyUp(KeyCode.R) || Input.GetKeyUp(KeyCode.JoystickButton2))
        {
            transform.position = startPosition;
            transform.rotation = startRotation;
        }
    }

    private Vector3 GetBaseInput()
    { //returns the basic values, if it's 0 then it's not active.
        Vector3 p_Velocity = new Vector3();
        if (Input.GetKey(KeyCode.W))
        {
            p_Velocity += new Vector3(0, 0, 1);
        }
        if (Input.GetKey(KeyCode.S))
        {
            p_Velocity += new Vector3(0, 0, -1);
        }
        if (Mathf.Abs(Input.GetAxis(MovementAxisVertical)) >= deadZoneController)
        {
            p_Velocity += new Vector3(0, 0, Input.GetAxis(MovementAxisVertical));
        }
        if (Input.GetKey(KeyCode.A))
        {
            p_Velocity += new Vector3(-1, 0, 0);
        }
        if (Input.GetKey(KeyCode.D))
        {
            p_Velocity += new Vector3(1, 0, 0);
        }
        if (Mathf.Abs(Input.GetAxis(MovementAxisHorizontal)) >= deadZoneController)
        {
            p_Velocity += new Vector3(Input.GetAxis(MovementAxisHorizontal), 0, 0);
        }
        return p_Velocity;
    }

    void OnGUI()
    {
        if (TargetTexture != null)
            GUI.DrawTexture(new Rect((Screen.width - TargetTexture.width) / 2f, (Screen.height - TargetTexture.height) / 2f, TargetTexture.width, TargetTexture.height), TargetTexture);
    }
}
