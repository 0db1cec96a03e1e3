/*
 * Billboard: each frame it copies the main camera's rotation onto this object, so it faces the
 * same way as the view.
 */
using UnityEngine;

namespace Quarara.JejuSport
{
    public class LookMainCamera : MonoBehaviour
    {
        private GameObject _mainCamera;

        void Awake()
        {
            _mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        }

        void Update()
        {
            transform.rotation = _mainCamera.transform.rotation;
        } 
    }
}
