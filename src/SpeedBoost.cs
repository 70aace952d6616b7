/*
 * Trigger pad that boosts the player when the Player-tagged collider enters from the side opposite
 * the pad's facing. It then makes the shared CharacterController accelerate and plays a quick
 * grow-and-shrink pulse.
 */
using DG.Tweening;
using UnityEngine;

public class SpeedBoost : MonoBehaviour
{
    public Vector3 _animationScale = new Vector3(1.2f,1.2f,1f);
    private Vector3 _startScale;

    // Start is called before the first frame update
    void Start()
    {
        _startScale = transform.localScale;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            Vector3 dir = (other.transform.position - transform.position).normalized;
            // Entry counts only when the player lies on the opposite side from transform.right
            // along x; for example, a pad facing +x boosts a player entering from the left.
            if (Mathf.Sign(dir.x) != Mathf.Sign(transform.right.x))
            {
                transform.DOScale(_animationScale,0.2f).Play().OnComplete(()=>{ transform.DOScale(_startScale,0.1f).Play(); });
                CharacterController.instance.Accelerate();
            }
        }
    }
}
