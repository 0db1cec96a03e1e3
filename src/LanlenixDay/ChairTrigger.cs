/*
 * Chair interactable used with the F hotkey when a player enters its trigger. Its activation state
 * is the visibility of a prompt canvas, which Update turns to match the camera. OnSelect seats a
 * controller that implements Sitable and records it as Owner. OnDeselect stands that owner up and
 * clears Owner. A chair marked Unavailable turns off its script and collider at start.
 */
using UnityEngine;
using Quarara.JejuSport;
using Quarara.LanlenixDay;

namespace Quarara.LanlenixDay
{
public class ChairTrigger : MonoBehaviour, IInteractable
{
    [SerializeField] private bool Unavailable;

    [SerializeField] Transform _hudPivot;
    [SerializeField] private Transform _playerPosition;
    [SerializeField] private Canvas _Canvas;
    Transform _mainCamera;

    public Transform PlayerPosition { get { return _playerPosition; } }

    public PlayerController Owner { get; private set; }
    public InteractionType GetInteractionType()
    {
        return InteractionType.HotKey_F;
    }

    public ActivationType GetActivationType()
    {
        return ActivationType.Trigger;
    }

    public bool IsActivated()
    {
        return _Canvas.gameObject.activeInHierarchy;
    }

    public void SetActive(bool isActive)
    {
        _Canvas.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Returns true even when the controller is not Sitable, in which case Owner and the prompt are
    /// left unchanged.
    /// </summary>
    public bool OnSelect(PlayerController controller)
    {
        var sitable = controller as Sitable;
        if (sitable != null)
        {
            Owner = controller;
            sitable.Sit(_playerPosition);
            _Canvas.gameObject.SetActive(false);
        }
        return true;
    }

    public void OnDeselect()
    {

        var sitable = Owner as Sitable;
        sitable.StandUp();
        Owner = null;
    }

    void Start()
    {
        _mainCamera = Camera.main.transform;
        _Canvas.gameObject.SetActive(false);

        // Disabling the collider as well as the component stops trigger detection for this chair.
        if (Unavailable)
        {
            enabled = false;
            GetComponent<Collider>().enabled = false;
            return;
        }
    }



    void Update()
    {
        // LookAt along the camera's forward and up gives the pivot the same facing as the camera,
        // so the prompt stays readable from any angle.
        if (_Canvas.gameObject.activeInHierarchy)
            _hudPivot.LookAt(_hudPivot.position
                + _mainCamera.rotation * Vector3.forward, _mainCamera.rotation * Vector3.up);
    }
}
}
