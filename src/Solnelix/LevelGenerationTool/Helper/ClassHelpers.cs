/*
 * Shared helpers for the level generator: a component that offsets and turns its object once at
 * start, a fixed-length running average, cached lookups of two scene cameras by object name, and
 * string helpers. The types share no state with one another.
 */
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.PhysicsHelp;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Helper
{
    public sealed class MoveProxyTransform : MonoBehaviour
    {
        public Vector3 NewPosition;


        Vector3 rot;
        public Vector3 AddRot;
        private void Start()
        {
            rot = transform.rotation.eulerAngles;
            // Yaw is rounded to whole degrees, and only exact quarter turns match a case. For
            // example, 89.7 becomes 90, but 45 matches nothing and the position stays put. AddRot
            // is applied in every case.
            int rotInt = Mathf.RoundToInt(rot.y);

            switch (rotInt)
            {
                case 0:
                    transform.position += NewPosition;
                    break;

                case 90:
                    // At 90 degrees an offset of (1,0,2) becomes (2,0,-1). That is the same vector
                    // turned a quarter turn about Y, so NewPosition follows the object's facing.
                    transform.position += new Vector3(NewPosition.z, NewPosition.y, -NewPosition.x);
                    break;

                case 180:
                    transform.position += new Vector3(-NewPosition.x, NewPosition.y, -NewPosition.z);
                    break;

                case 270:
                    transform.position += new Vector3(-NewPosition.z, NewPosition.y, NewPosition.x);
                    break;
            }

            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + AddRot);
        }
    }

    public sealed class MovingAverage
    {
        List<float> values = new List<float>();

        public MovingAverage(float _initial, int _count)
        {
            for (int i = 0; i < _count; i++)
            {
                values.Add(_initial);
            }
        }

        /// <summary>
        /// Shifts each value one slot toward the end, which drops the oldest, then stores the
        /// newest at index 0. For example, a window of [0,0,0] becomes [3,0,0] after AddNext(3),
        /// and GetAverage then returns 1.
        /// </summary>
        public void AddNext(float _value)
        {
            for (int i = values.Count - 1; i > 0; i--)
            {
                values[i] = values[i - 1];
            }

            values[0] = _value;
        }

        public float GetAverage()
        {
            float total = 0;

            for (int i = 0; i < values.Count; i++)
            {
                total += values[i];
            }

            return total / values.Count;
        }

        public void Flood(float _value)
        {
            for (int i = 0; i < values.Count; i++)
            {
                values[i] = _value;
            }
        }
    }
}

public sealed class References : MonoBehaviour
{
    static Camera cam;
    static Camera cullCam;

    public static Camera Cam
    {
        get
        {
            // Unity's overloaded null test also treats a destroyed camera as null, so a lost
            // camera is found again by name on the next access.
            if (cam == null)
            {
                cam = GameObject.Find("Camera").GetComponent<Camera>();
            }
            return cam;
        }
    }

    public static Camera CullCam
    {
        get
        {
            if (cullCam == null)
            {
                cullCam = GameObject.Find("CullCam").GetComponent<Camera>();
            }
            return cullCam;
        }
    }
}

namespace Solnelix.LevelGenerationTool.Helper
{
    public static class StringExtentions
    {
        public static List<string> ConvertToList(this string[] _source, List<string> _destination = null)
        {
            if (_destination == null)
            {
                _destination = new List<string>();
            }

            _destination.Capacity = _destination.Count + _source.Length;

            for (int i = 0; i < _source.Length; i++)
            {
                _destination.Add(_source[i]);
            }

            return _destination;
        }

        public static string GetPositionSplit(this string _input, char _splitter, int _index)
        {
            // "a,b,c" split on ',' with index 1 gives "b". An index below zero or past the last
            // field returns an empty string instead of throwing.
            string[] split = _input.Split(_splitter);

            if (_index < split.Length && _index >= 0)
            {
                return split[_index];
            }

            return string.Empty;
        }
    }
}
