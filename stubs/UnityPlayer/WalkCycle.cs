// Part of the host's prefabs (stubs/UnityPlayer), standing in for the visitors' walk animation clips, which are
// art and not here: Unity moves a visitor by the root motion of the clip its Animator blends from the "velocity"
// and "direction" parameters (VisitorAnimatorController sets them from the visitor's motion); this moves the
// object forward at that velocity and turns it by that direction.
using UnityEngine;

public class WalkCycle : MonoBehaviour
{
    private const float MetresPerSecond = 1.5f;
    private const float DegreesPerSecond = 180f;

    private Animator _animator;

    private void Start()
    {
        _animator = GetComponent<Animator>();
        _animator.applyRootMotion = true;
    }

    private void Update()
    {
        // With root motion off, nothing here moves the visitor.
        if (_animator == null || !_animator.applyRootMotion)
        {
            return;
        }
        transform.Rotate(0, -_animator.GetFloat("direction") * DegreesPerSecond * Time.deltaTime, 0);
        transform.position += transform.forward * (_animator.GetFloat("velocity") * MetresPerSecond * Time.deltaTime);
    }
}
