/*
 * Drives one ring: a HingeJoint2D motor spins it and a SpriteRenderer shows its colour.
 * LogicScript sets ringSpeed and ringColor from outside. Update eases the motor one unit per frame
 * toward ringSpeed and repaints whenever ringColor differs from the last applied value. Because of
 * that check, a sign flip on selection also triggers a repaint with the same hue.
 */
using UnityEngine;

public class RingLogic : MonoBehaviour
{
    public HingeJoint2D hingeJoint2d;
    public JointMotor2D motor;
    public SpriteRenderer spriterender;

    /// <summary>
    /// Target motor speed; the applied speed follows it one unit per frame.
    /// </summary>
    public int ringSpeed = 100;

    public int ringInterval = 100;

    /// <summary>
    /// Colour id; LogicScript negates it to mark the ring as selected.
    /// </summary>
    public int ringColor = 1;

    /// <summary>
    /// Last applied speed and colour, compared against the targets each frame.
    /// </summary>
    private int currentSpeed, currentColor;

    // Start is called before the first frame update
    void Start()
    {
        
        changeRingColor(ringColor);
        changeRingSpeed(ringSpeed);
    }

    // Update is called once per frame
    void Update()
    {
     

        // Only the first ring whose Update sees the flag logs, because it clears the shared flag.
        if(LogicScript.clicked)
        {
            float x = this.transform.position.x;
            float y = this.transform.position.y; 

            float clickX = LogicScript.mousePos.x;
            float clickY = LogicScript.mousePos.y; 

            Debug.Log("Ring Pos (" + x.ToString() + "," + y.ToString() + ")");
            Debug.Log("Click Pos (" + clickX.ToString() + "," + clickY.ToString() + ")");

            LogicScript.clicked = false;

        }

        // A change from 100 to 400 takes 300 frames.
        if (ringSpeed > currentSpeed)
        {
            changeRingSpeed(currentSpeed + 1);
        }
        else if (ringSpeed < currentSpeed)
        {
            changeRingSpeed(currentSpeed - 1);
        }

        if(currentColor != ringColor)
        {
            changeRingColor(ringColor);
        }


    }

    public void changeRingSpeed(int speed)
    {


        // JointMotor2D is a struct, so a new motor is built and assigned to the joint. Torque is
        // capped at 100.
        motor = new JointMotor2D { motorSpeed = speed, maxMotorTorque = 100 };
        hingeJoint2d.motor = motor;
        currentSpeed = speed;

    }

    public void changeRingColor(int colorid)
    {

        // Stores the signed id before dropping the sign, so a later sign flip still counts as a
        // change.
        currentColor = colorid;

        if(colorid < 0)
        {

            colorid *= -1;
            
        }

        if(colorid == 0)
        {

           spriterender.color = (new Color(0 / 255f, 0 / 255, 0 / 255f));
           return;

        }

        // The same mod-6 palette as LogicScript.getRingColor.
        if (colorid % 6 == 1)
        {

            spriterender.color = (new Color(255 / 255f, 0 / 255, 0 / 255f));

        }
        
        if (colorid % 6 == 2)
        {

            spriterender.color = (new Color(255 / 255f, 165 / 255f, 0 / 255f));

        }
        if (colorid % 6 == 3)
        {

            spriterender.color = (new Color(255 / 255f, 255 / 255, 0 / 255f));

        }
        if (colorid % 6 == 4)
        {

            spriterender.color = (new Color(0 / 255f, 255 / 255, 0 / 255f));

        }
        if (colorid % 6 == 5)
        {

            spriterender.color = (new Color(0 / 255f, 0 / 255, 255 / 255f));

        }
        if (colorid % 6 == 0)
        {

            spriterender.color = (new Color(255 / 255f, 0 / 255, 255 / 255f));

        }


    }

    [ContextMenu("Ring Speed up")]
    public void ringSpeedUp()
    {

        ringSpeed += ringInterval;
        
    }

    [ContextMenu("Ring Speed down")]
    public void ringSpeedDown()
    {

        ringSpeed -= ringInterval;
        
    }

    [ContextMenu("Change Ring Color")]
    public void changeColor()
    {
        // Cycles through 0 to 6, then wraps back to 0.
        ringColor++;
        if (ringColor > 6)
        {
            ringColor = 0;
        }
    }
}
