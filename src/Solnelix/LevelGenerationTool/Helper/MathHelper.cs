/*
 * Stand-alone maths helpers: random vectors, weighted random picks, overlap tests for spheres,
 * circles and rectangles, integer clamping, rounding, tolerant comparisons, and closest-point and
 * distance queries. Every method is static and keeps no state. Most methods only read their value
 * arguments; AdjustChances is the exception and rewrites the list it is given. RandomSelection
 * sums the weights itself, so it accepts raw weights as well as lists already passed through
 * AdjustChances.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.Helper
{
    /// <summary>
    /// Static class to provide helper functions to aid in calculating math functions useful in Unity.
    /// </summary>
    public sealed class MathHelper
    {

        /// <summary>
        /// Return a random Vector3 between the minimum and maximum passed in.
        /// </summary>
        /// <param name="_min">-Minimum component values.</param>
        /// <param name="_max">-Maximum component values.</param>
        /// <returns>-Random Vector3.</returns>
        public static Vector3 GetRandomVector3(Vector3 _min, Vector3 _max)
        {
            Vector3 returnValue = Vector3.zero;
            // Random.Range for floats includes both ends and accepts a min larger than max, so
            // each component lies between the two bounds either way.
            returnValue.x = Random.Range(_min.x, _max.x);
            returnValue.y = Random.Range(_min.y, _max.y);
            returnValue.z = Random.Range(_min.z, _max.z);

            return returnValue;
        }

        /// <summary>
        /// Pick a random index from the given list, weighted by the chance at each index.
        /// </summary>
        /// <param name="_chances">-List of floats that represent the weight of each index.</param>
        /// <returns>-Index of the chosen list, -1 if something went wrong.</returns>
        public static int RandomSelection(List<float> _chances)
        {
            // An empty list gives -1; every other call returns a valid index.
            if(_chances.Count == 0)
            {
                return -1;
            }

            int returnValue = 0;

            float total = 0.0f;
            for (int i = 0; i < _chances.Count; ++i) { total += _chances[i]; }

            // Worked pick: weights [1,3] have total 4. A rnd of 2.5 passes the running sum 1, then
            // the sum 4 exceeds it, so index 1 is chosen, three times as often as index 0. If no
            // running sum ever exceeds rnd, for example when all weights are zero, index 0 stays.
            float rnd = Random.Range(0.0f, total);
            float accumulatedSum = 0.0f;
            for (int i = 0; i < _chances.Count; ++i)
            {
                accumulatedSum += _chances[i];
                if (accumulatedSum > rnd) { returnValue = i; break; }
            }

            return returnValue;
        }

        /// <summary> 
        /// Adjust the given list of chances so all numbers add up to 100 and the fraction of n placed compared to 100 becomes the new number.
        /// </summary>
        public static List<float> AdjustChances(List<float> _list)
        {
            // This is the same list object, not a copy, so the caller's list is rewritten in place
            // and also returned.
            List<float> returnList  = _list;
            float total             = 0.0f;

            for(int i = 0; i < returnList.Count; ++i)
            {
                total += returnList[i];
            }

            // With no usable total, each entry becomes 100/Count, e.g. 25 for four entries. An
            // empty list is returned unchanged.
            if(total <= 0 || float.IsNaN(total))
            {
                for(int i = 0; i < returnList.Count; ++i)
                {
                    returnList[i] = 100.0f / returnList.Count;
                }
            }
            else
            {
                // Each entry becomes its percentage of the total: [1,3] gives total 4 and
                // onePercent 0.04, so the results are 25 and 75.
                float onePercent = total / 100.0f;

                for(int i = 0; i < returnList.Count; ++i)
                {
                    returnList[i] /= onePercent;
                }
            }

            return returnList;
        }

        /// <summary>
        /// Perform a collision test between two spheres defined by the centre position and radius given.
        /// </summary>
        /// <param name="_pos1">-Centre of sphere one.</param>
        /// <param name="_radius1">-Radius of sphere one.</param>
        /// <param name="_pos2">-Centre of sphere two.</param>
        /// <param name="_radius2">-Radius of sphere two.</param>
        public static bool SphereCollision(Vector3 _pos1, float _radius1, Vector3 _pos2, float _radius2)
        {
            // Comparing squared distance against the squared radius sum avoids a square root.
            // Spheres that exactly touch count as apart.
            if((_pos1 - _pos2).sqrMagnitude < ((_radius1 + _radius2) * (_radius1 + _radius2)))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Perform a collision test between two circles defined by the centre position and radius given.
        /// </summary>
        /// <param name="_pos1">-Centre of sphere one.</param>
        /// <param name="_radius1">-Radius of sphere one.</param>
        /// <param name="_pos2">-Centre of sphere two.</param>
        /// <param name="_radius2">-Radius of sphere two.</param>
        public static bool CircleCollision(Vector2 _pos1, float _radius1, Vector2 _pos2, float _radius2)
        {
            // Same test as SphereCollision, done in 2D.
            if((_pos1 - _pos2).sqrMagnitude < ((_radius1 + _radius2) * (_radius1 + _radius2)))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Perform an AABB collision test between two equal rectangles defined by the centre position and dimensions given.
        /// </summary>
        /// <param name="_centre1">-Centre of rectangle one</param>
        /// <param name="_dimensions1">-Dimensions of rectangle one</param>
        /// <param name="_centre2">-Centre of rectangle two</param>
        /// <param name="_dimensions2">-Dimensions of rectangle two</param>
        public static bool RectCollision(Vector2 _centre1, Vector2 _dimensions1, Vector2 _centre2, Vector2 _dimensions2)
        {
            // Each test rejects when one rectangle lies wholly to one side of the other. The
            // comparisons are strict, so rectangles sharing an edge count as overlapping: centres
            // 0 and 2 with width 2 each meet at x=1 and return true.
            if(_centre1.x + _dimensions1.x * 0.5f < _centre2.x - _dimensions2.x * 0.5f)
            {
                return false;
            }
            if(_centre1.y + _dimensions1.y * 0.5f < _centre2.y - _dimensions2.y * 0.5f)
            {
                return false;
            }
            if(_centre1.x - _dimensions1.x * 0.5f > _centre2.x + _dimensions2.x * 0.5f)
            {
                return false;
            }
            if(_centre1.y - _dimensions1.y * 0.5f > _centre2.y + _dimensions2.y * 0.5f)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clamp integer values.
        /// </summary>
        /// <param name="_min">-Minimum value to clamp to</param>
        /// <param name="_max">-Maximum value to clamp to</param>
        /// <param name="_value">-Number we're clamping</param>
        public static int Clamp(int _min, int _max, int _value)
        {
            // _min is not checked against _max, and the upper test runs first.
            if(_value > _max)
            {
                return _max;
            }
            else if(_value < _min)
            {
                return _min;
            }
            
            return _value;
        }

        /// <summary>
        /// Loop clamp values between the given minimum and maxmium integer values.
        /// </summary>
        /// <param name="_min">-Minimum value to loop to</param>
        /// <param name="_max">-Maximum value to loop to</param>
        /// <param name="_value">-Number we're clamping</param>
        public static int LoopClamp(int _min, int _max, int _value)
        {
            // Wraps by one step to the opposite end rather than by modulo: with range 0..4, 5
            // becomes 0 and -1 becomes 4, but 7 also becomes 0.
            if(_value > _max)
            {
                return _min;
            }
            else if(_value < _min)
            {
                return _max;
            }

            return _value;
        }

        /// <summary>
        /// Round all the elements of a Vector3 down to the given decimal place.
        /// </summary>
        /// <param name="_pos">-Vector3 to round.</param>
        /// <param name="_dp">-Decimal places.</param>
        /// <returns>-Rounded Vector3.</returns>
        public static Vector3 RoundToDP(Vector3 _pos, int _dp)
        {
            // Floors rather than rounds: with _dp of 2, 1.239 gives 1.23 and -1.231 gives -1.24.
            float scale = Mathf.Pow(10, _dp);

            _pos.x = Mathf.Floor(_pos.x * scale) / scale;
            _pos.y = Mathf.Floor(_pos.y * scale) / scale;
            _pos.z = Mathf.Floor(_pos.z * scale) / scale;

            return _pos;
        }

        public static float RoundToNearest(float _value, float _nearest)
        {
            // Floors to a multiple of _nearest: 7.3 with a step of 2 gives floor(3.65) = 3, so the
            // result is 6.
            return Mathf.Floor(_value/_nearest) * _nearest;
        }
        public static Vector3 RoundToNearest(Vector3 _value, float _nearest)
        {
            _value.x = RoundToNearest(_value.x, _nearest);
            _value.y = RoundToNearest(_value.y, _nearest);
            _value.z = RoundToNearest(_value.z, _nearest);

            return _value;
        }
        public static Vector3 RoundToNearest(Vector3 _value, Vector3 _nearest)
        {
            // Each axis uses its own step taken from _nearest.
            _value.x = RoundToNearest(_value.x, _nearest.x);
            _value.y = RoundToNearest(_value.y, _nearest.y);
            _value.z = RoundToNearest(_value.z, _nearest.z);

            return _value;
        }

        /// <summary>
        /// Interpolate between two points based on the t value.
        /// </summary>
        public static Vector3 SmoothStep(Vector3 _start, Vector3 _goal, float _t)
        {
            Vector3 returnValue = Vector3.zero;

            // Mathf.SmoothStep clamps _t to 0..1 and eases in and out, so the result stays between
            // _start and _goal.
            returnValue.x = Mathf.SmoothStep(_start.x, _goal.x, _t);
            returnValue.y = Mathf.SmoothStep(_start.y, _goal.y, _t);
            returnValue.z = Mathf.SmoothStep(_start.z, _goal.z, _t);

            return returnValue;
        }

        /// <summary>
        /// Compare each component of a vector 3 with another to see if the value is below a certain tolerance.
        /// </summary>
        /// <param name="_one">-First Vector3.</param>
        /// <param name="_two">-Second Vector3.</param>
        /// <param name="_tolerance">-Tolerance to consider them equal.</param>
        public static bool Vector3Compare(Vector3 _one, Vector3 _two, float _tolerance)
        {
            // An inclusive per-axis test, which checks a box of half-width _tolerance around _two
            // rather than a distance.
            if(Mathf.Abs(_one.x - _two.x) <= _tolerance && Mathf.Abs(_one.y - _two.y) <= _tolerance && Mathf.Abs(_one.z - _two.z) <= _tolerance)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Compare each component of a Quaternion with another to see if the value is below a certain tolerance.
        /// </summary>
        /// <param name="_one">-First Quaternion.</param>
        /// <param name="_two">-Second Quaternion.</param>
        /// <param name="_tolerance">-Tolerance to consider them equal.</param>
        public static bool QuaternionCompare(Quaternion _one, Quaternion _two, float _tolerance)
        {
            // Compares the raw x, y, z and w values, not the angle between the two rotations.
            if(Mathf.Abs(_one.x - _two.x) <= _tolerance && Mathf.Abs(_one.y - _two.y) <= _tolerance && Mathf.Abs(_one.z - _two.z) <= _tolerance && Mathf.Abs(_one.w - _two.w) <= _tolerance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Find the closest point to a given box surface based on a point in 3D space.
        /// </summary>
        /// <param name="_point">-Location we're getting the closest point to.</param>
        /// <param name="_position">-The center position of the box.</param>
        /// <param name="_size">-The full size of the box along each axis.</param>
        public static Vector3 ClosestPointToBox(Vector3 _point, Vector3 _position, Vector3 _size)
        {
            // The box is axis-aligned. A point inside comes back unchanged, and a point outside is
            // clamped onto the nearest face, edge or corner.
            Vector3 min = _position - _size / 2.0f;
            Vector3 max = _position + _size / 2.0f;

            Vector3 result = Vector3.zero;
            result.x = Mathf.Clamp(_point.x, min.x, max.x);
            result.y = Mathf.Clamp(_point.y, min.y, max.y);
            result.z = Mathf.Clamp(_point.z, min.z, max.z);

            return result;
        }
        /// <summary>
        /// Find the distance from a point to a line defined by the points given.
        /// </summary>
        /// <param name="_point">-Location we're getting the closest distance to.</param>
        /// <param name="_lineStart">-Start of the line.</param>
        /// <param name="_lineEnd">-End of the line.</param>
        public static float DistanceFromPointToLine(Vector3 _point, Vector3 _lineStart,  Vector3 _lineEnd)
        {
            float returnValue = 0.0f;

            // The cross product's length is the area of the parallelogram formed with the line, so
            // dividing by the base length leaves the height, measured to the infinite line. For
            // point (1,1,0) and line (0,0,0)-(2,0,0), the cross length is 2 and the base is 2, so
            // the distance is 1.
            returnValue = Vector3.Cross(_point - _lineStart, _point - _lineEnd).magnitude / (_lineEnd - _lineStart).magnitude;

            return returnValue;
        }
        /// <summary>
        /// Test to see if the two lines specified intersect along the z and x axis (ignores height) using 2D collision.
        /// </summary>
        /// <param name="_p1">-Point one of line one.</param>
        /// <param name="_p2">-Point two of line one.</param>
        /// <param name="_p3">-Point three of line two.</param>
        /// <param name="_p4">-Point four of line two.</param>
        public static bool LineSegmentIntersection(Vector3 _p1, Vector3 _p2, Vector3 _p3, Vector3 _p4)
        {
            // Copies z into y so the Vector2 conversions below keep x and z; height is dropped.
            _p1.y       = _p1.z;
            _p2.y       = _p2.z;
            _p3.y       = _p3.z;
            _p4.y       = _p4.z;

            Vector2 a   = _p1;
            Vector2 b   = _p2;
            Vector2 c   = _p3;
            Vector2 d   = _p4;

            Vector2 r   = b - a;
            Vector2 s   = c - d;
            Vector2 qp  = a - c;

            // t and v are numerators and u and w the shared denominator of the two line
            // parameters, solved with cross products. A u or w of zero means the lines are
            // parallel, and the method returns false.
            float t     = s.y*qp.x - s.x*qp.y;
            float u     = r.y*s.x - r.x*s.y;
            float v     = r.x*qp.y - r.y*qp.x;
            float w     = r.y*s.x - r.x*s.y;

            bool intersection = true;

            if(u == 0 || w == 0)
            {
                intersection = false;
            }
            else
            {
                // The checks below require t/u and v/w to lie within 0..1, meaning the crossing
                // falls on both segments, without dividing. For a positive denominator the
                // numerator must be within 0..denominator; for a negative one it must be within
                // denominator..0.
                if (u > 0)
                {
                    if (t < 0 || t > u)
                    { intersection = false; }
                }
                else if(t > 0 || t < u)
                {   
                    intersection = false;
                }

                if (intersection && w > 0)
                {
                    if (v < 0 || v > w)
                    { intersection = false; }
                }
                else if(v > 0 || v < w)
                {   
                    intersection = false;
                }
            }

            return intersection;
        }

        /// <summary>
        /// Step the rotation to a target by a specific amount.
        /// </summary>
        /// <param name="_value">-Rotation we're moving.</param>
        /// <param name="_target">-Rotation we're moving to.</param>
        /// <param name="_angleLimit">-Maximum angle allowed.</param>
        public static Quaternion ClampRotation(Quaternion _value, Quaternion _target, float _angleLimit)
        {
            // When the rotations are within _angleLimit degrees of each other, the target is
            // returned outright.
            float angle = Quaternion.Angle(_value, _target);

            if(angle == 0)
            {
                return _target;
            }

            if(angle < _angleLimit)
            {
                return _target;
            }

            // Slerping by limit/angle moves exactly _angleLimit degrees. Rotations 90 degrees
            // apart with a limit of 30 give maxLimits 3 and a step of 1/3, so the result is 30
            // degrees toward _target.
            float maxLimits = Quaternion.Angle(_value, _target) / _angleLimit;
            Quaternion newRot = Quaternion.Slerp(_value, _target, 1 / maxLimits);

            return newRot;
        }

        public static Vector3 GetClosestPointToLine(Vector3 _p1, Vector3 _p2, Vector3 _p)
        {
            Vector3 u = _p - _p1;
            Vector3 v = _p2 - _p1;
            float vsqrmag = v.sqrMagnitude;
            float udotv = Vector3.Dot(u, v);
            // t is the projection of _p onto the segment as a fraction of its length. Clamping to
            // the ends makes the result the nearest point on the segment, not on the infinite
            // line. With _p1 (0,0,0), _p2 (4,0,0) and _p (1,3,0), t is 0.25 and the result is
            // (1,0,0).
            float t = udotv / vsqrmag;

            if (t < 0.0f)
                return _p1;
            if (t > 1.0f)
                return _p2;

            return _p1 + (v * t);
        }

    }
}
