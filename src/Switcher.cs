/*
 * Marks a trigger volume as a gravity switch. Start works out two orientations from the object's
 * rotation: A from its local down and B from its local -x. When an object tagged "Player" enters,
 * the switch gives both orientations and itself to that object's GravitySwitch and sets
 * standingOnSwitcher. Leaving clears only the flag. Every frame it draws both orientations as
 * debug lines.
 */
using UnityEngine;

public class Switcher : MonoBehaviour
{
    /// <summary>
    /// Start replaces these values. Inspector values remain only when the rotation is not
    /// axis-aligned.
    /// </summary>
    public GatewayMisc.Orient orientA;
    public GatewayMisc.Orient orientB;

    // Use this for initialization
    void Start()
    {
        DetermineOrientation();
    }

    // Update is called once per frame
    void Update()
    {
        drawOrients();
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Player")
        {
            GravitySwitch pSwitch = collider.gameObject.GetComponent<GravitySwitch>();
            pSwitch.standingOnSwitcher = true;
            pSwitch.currentOrientA = orientA;
            pSwitch.currentOrientB = orientB;
            pSwitch.currentSwitch = this.gameObject;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag == "Player")
        {
            GravitySwitch pSwitch = collider.gameObject.GetComponent<GravitySwitch>();
            // The orientations and currentSwitch written on entry are left in place.
            pSwitch.standingOnSwitcher = false;
        }
    }

    public void DetermineOrientation()
    {
        // The position terms cancel, leaving the world direction of local down. Unity's == on
        // Vector3 allows a tiny tolerance, so rotation rounding still matches. Example: a rotation
        // of (0,0,90) turns (0,-1,0) into (1,0,0), which gives PosX.
        Vector3 globalDirectionA = transform.position + transform.TransformDirection(new Vector3(0, -1.0f, 0)) - transform.position;

        if (globalDirectionA == Vector3.down)
        {
            orientA = GatewayMisc.Orient.NegY;
        }
        else if (globalDirectionA == Vector3.up)
        {
            orientA = GatewayMisc.Orient.PosY;
        }
        else if (globalDirectionA == Vector3.right)
        {
            orientA = GatewayMisc.Orient.PosX;
        }
        else if (globalDirectionA == Vector3.left)
        {
            orientA = GatewayMisc.Orient.NegX;
        }
        else if (globalDirectionA == Vector3.forward)
        {
            orientA = GatewayMisc.Orient.PosZ;
        }
        else if (globalDirectionA == Vector3.back)
        {
            orientA = GatewayMisc.Orient.NegZ;
        }

        else
        {
            // When the direction matches no axis, orientA keeps its earlier value.
            Debug.LogWarning(gameObject.name + " has an invalid global upward direction, indicating a bad rotation value.");
        }


        // With the same (0,0,90) rotation, local (-1,0,0) becomes (0,-1,0), so orientB is NegY.
        Vector3 globalDirectionB = transform.position + transform.TransformDirection(new Vector3(-1f, 0, 0)) - transform.position;

        if (globalDirectionB == Vector3.down)
        {
            orientB = GatewayMisc.Orient.NegY;
        }
        else if (globalDirectionB == Vector3.up)
        {
            orientB = GatewayMisc.Orient.PosY;
        }
        else if (globalDirectionB == Vector3.right)
        {
            orientB = GatewayMisc.Orient.PosX;
        }
        else if (globalDirectionB == Vector3.left)
        {
            orientB = GatewayMisc.Orient.NegX;
        }
        else if (globalDirectionB == Vector3.forward)
        {
            orientB = GatewayMisc.Orient.PosZ;
        }
        else if (globalDirectionB == Vector3.back)
        {
            orientB = GatewayMisc.Orient.NegZ;
        }
        else
        {
            Debug.LogWarning(gameObject.name + " has an invalid global sideways direction, indicating a bad rotation value.");
        }
    }

    private void drawOrients()
    {
        // Lines start 2 units along local x and y and are 1 unit long, coloured red, green or blue
        // by axis.
        Vector3 baseVec = transform.position + transform.TransformDirection(new Vector3(2, 2, 0));

        if (orientA == GatewayMisc.Orient.NegX)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(-1, 0, 0), Color.red);
        }
        else if (orientA == GatewayMisc.Orient.PosX)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(1, 0, 0), Color.red);
        }
        else if (orientA == GatewayMisc.Orient.NegY)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, -1, 0), Color.green);
        }
        else if (orientA == GatewayMisc.Orient.PosY)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, 1, 0), Color.green);
        }
        else if (orientA == GatewayMisc.Orient.NegZ)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, 0, -1), Color.blue);
        }
        else if (orientA == GatewayMisc.Orient.PosZ)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, 0, 1), Color.blue);
        }

        if (orientB == GatewayMisc.Orient.NegX)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(-1, 0, 0), Color.red);
        }
        else if (orientB == GatewayMisc.Orient.PosX)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(1, 0, 0), Color.red);
        }
        else if (orientB == GatewayMisc.Orient.NegY)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, -1, 0), Color.green);
        }
        else if (orientB == GatewayMisc.Orient.PosY)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, 1, 0), Color.green);
        }
        else if (orientB == GatewayMisc.Orient.NegZ)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, 0, -1), Color.blue);
        }
        else if (orientB == GatewayMisc.Orient.PosZ)
        {
            Debug.DrawLine(baseVec, baseVec + new Vector3(0, 0, 1), Color.blue);
        }
    }
}
