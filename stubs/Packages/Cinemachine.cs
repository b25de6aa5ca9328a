// Stand-in for Cinemachine, written for this project's build: an impulse prints the camera shake.
using System;
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse() => Console.WriteLine("[shake] " + name);
    }
}
