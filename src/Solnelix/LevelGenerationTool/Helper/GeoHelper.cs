/*
 * Makes editor markers for spawn zones and picks random points inside the shapes they stand for.
 * GenerateObject puts a unit-sized primitive under an empty parent, so the parent's localScale
 * alone sets the zone size. The point methods then read localScale as full extents, halve it, and
 * offset the result from localPosition. Box sampling draws its offsets from
 * MathHelper.GetRandomVector3.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.Items;

namespace Solnelix.LevelGenerationTool.Helper
{
    /// <summary>
    /// Static class to provide helper functions used in the level generation process to get a random position within a given shape.
    /// </summary>
    public sealed class GeoHelper
    {
        /// <summary>
        /// Generate a GameObject, if an invalid type is passed in, nulls are returned.
        /// </summary>
        /// <param name="_zoneType">-Zone type to create.</param>
        /// <returns>-GameObject that was made.</returns>
        public static GameObject GenerateObject(SpawnZoneType _zoneType)
        {
            GameObject parent   = null;
            GameObject child    = null;
            // Any SpawnZoneType not listed here leaves both objects null, and the method logs and
            // returns null.
            switch(_zoneType)
            {
                case SpawnZoneType.Point:
                    parent  = new GameObject();
                    child   = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    // A built-in sphere is 1 unit across, so this marker is a 0.2-unit dot.
                    child.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    break;
                case SpawnZoneType.Rectangle:
                    parent  = new GameObject();
                    child   = GameObject.CreatePrimitive(PrimitiveType.Plane);
                    // The built-in plane is 10 units wide, so a scale of 0.1 makes it 1 by 1.
                    child.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    break;
                case SpawnZoneType.Box:
                    parent  = new GameObject();
                    child   = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    break;
                case SpawnZoneType.Circle:
                    parent  = new GameObject();
                    child   = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    // The built-in cylinder is 1 unit across and 2 tall; this scale flattens it to
                    // a disc 0.02 thick.
                    child.transform.localScale  = new Vector3(1.0f, 0.01f, 1.00f);
                    break;
                case SpawnZoneType.Sphere:
                    parent  = new GameObject();
                    child   = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    break;
            }

            if(parent != null)
            {
                child.transform.parent = parent.transform;
                // DestroyImmediate also works in edit mode, where Destroy is not allowed, so the
                // marker never keeps a collider.
                Object.DestroyImmediate(child.GetComponent<Collider>());
            }
            if(parent == null || child == null)
            {
                Debug.Log("Null object.");
            }

            return parent;
        }

        /// <summary>
        /// Find a single point at the center of the given GameObject's mesh.
        /// </summary>
        /// <param name="_object">-GameObject to grab the position of.</param>
        /// <returns>-The Vector3 to use as a spawn position.</returns>
        public static Vector3 FindSinglePoint(GameObject _object)
        {
            Vector3 finalPoint = Vector3.zero;

            // Uses the world-space centre of the Renderer's bounds, so the object needs a
            // Renderer.
            finalPoint += FindSinglePoint(_object.GetComponent<Renderer>().bounds.center);

            return finalPoint;
        }
        public static Vector3 FindSinglePoint(Vector3 _centre)
        {
            return _centre;
        }

        /// <summary>
        /// Find a point in the GameObject's bounds.
        /// </summary>
        /// <param name="_object">-GameObject to find a point in</param>
        /// <returns>-The Vector3 position found.</returns>
        public static Vector3 PointInBox(GameObject _object)
        {
            Vector3 position =  Vector3.zero;
            position         +=  PointInBox(_object.transform);
            return position;
        }
        public static Vector3 PointInBox(Transform _transform)
        {
            Vector3 position = Vector3.zero;
            
            Vector3 forward = _transform.forward.normalized;
            Vector3 up      = _transform.up.normalized;
            Vector3 right   = _transform.right.normalized;
            Vector3 dim     = _transform.localScale * 0.5f;

            // Each axis vector is scaled component by component by a random value in -1..1 and
            // only its part along that axis (between -1 and 1 of it) is kept, times half that
            // axis's scale, so a turned box keeps its points inside. For an unrotated transform
            // with scale (4,2,6), the offsets span ±2, ±1 and ±3.
            position = (dim.x * Vector3.Dot(MathHelper.GetRandomVector3(-right, right), right) * right) + (dim.y * Vector3.Dot(MathHelper.GetRandomVector3(-up, up), up) * up) + (dim.z * Vector3.Dot(MathHelper.GetRandomVector3(-forward, forward), forward) * forward);
            // The offset is added to localPosition, which is the transform's position relative to
            // its parent.
            position += _transform.localPosition;

            return position;
        }

        /// <summary>
        /// Produce a Vector3 that is a within 0.0f and 1.0f radius of a circle at the center of the GameObject.
        /// </summary>
        /// <param name="_object">-GameObject we're checking within.</param>
        /// <returns>-Point as a Vector3.</returns>
        public static Vector3 PointInCircle(GameObject _object)
        {
            Vector3 position =  Vector3.zero;
            position         +=  PointInCircle(_object.transform);
            return position;
        }
        public static Vector3 PointInCircle(Transform _transform)
        {
            Vector3 position    = Vector3.zero;
            Vector3 dim         = _transform.localScale * 0.5f;
            Vector3 forward     = _transform.forward.normalized;
            Vector3 right       = _transform.right.normalized;

            // This gives a point within radius 1 in x and y. It is spread along the right and
            // forward axes using half the x and z scales, so scale (4,1,2) reaches up to 2
            // sideways and 1 forward, an ellipse whenever x and z differ.
            Vector2 r10    = Random.insideUnitCircle;    

            position =  (right * r10.x * dim.x) + (forward * r10.y * dim.z);
            position += _transform.localPosition;

            return position;
        }

        /// <summary>
        /// Produce a Vector3 that is a within 0.0f and 1.0f radius of a sphere at the center of the GameObject.
        /// </summary>
        /// <param name="_object">-GameObject we're checking within.</param>
        /// <returns>-Point as a Vector3.</returns>
        public static Vector3 PointInSphere(GameObject _object)
        {
            Vector3 position = Vector3.zero;
            Vector3 centre = _object.transform.localPosition;
            // Only scale.x is used below, so the sphere is round whatever the y and z scales are.
            Vector3 scale = _object.transform.localScale;

            position = PointInSphere(centre, scale);

            return position;
        }
        public static Vector3 PointInSphere(Vector3 _centre, float _radius)
        {
            Vector3 position = Vector3.zero;

            // The overload below halves _radius, so a value of 2 yields points within 1 unit of
            // _centre.
            position = PointInSphere(_centre, new Vector3(_radius, _radius, _radius));

            return position;
        }
        public static Vector3 PointInSphere(Vector3 _centre, Vector3 _scale)
        {
            Vector3 position = Vector3.zero;

            // insideUnitSphere has radius 1, so with scale.x of 4 the point lies within 2 units of
            // _centre.
            position = (Random.insideUnitSphere * _scale.x * 0.5f) + _centre;

            return position;
        }

        /// <summary>
        /// Check to see if the given point is inside a cone defined by its origin, forward direction, angle and distance.
        /// </summary>
        public static bool InsideCone(Vector3 _coneOrigin, Vector3 _checkPosition, Vector3 _coneForward, float _angle, float _distance)
        {
            float distance = Vector3.Distance(_coneOrigin, _checkPosition);

            // Both tests are strict, so a point exactly at _distance, or exactly _angle off the
            // axis, is outside. _angle is measured from the forward axis, so 30 gives a cone 60
            // degrees wide.
            if(distance < _distance)
            {
                Vector3 toTarget = _checkPosition - _coneOrigin;
                float angle = Vector3.Angle(toTarget.normalized, _coneForward.normalized);

                if(angle < _angle)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
