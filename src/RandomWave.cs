using UnityEngine;

/// <summary>
/// On each state entry, replaces the RandomIndex parameter with a different value in 0 to 2, so two
/// consecutive entries never get the same index.
/// </summary>
public class RandomWave : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int iIndex = animator.GetInteger("RandomIndex");
        // Values outside 0 to 2 match no case and are left unchanged.
        switch (iIndex)
        {
            case 0:
                animator.SetInteger("RandomIndex", Random.Range(1, 3));
                break;
            case 1:
                animator.SetInteger("RandomIndex", (Random.value < .5f) ? 0 : 2 );
                break;
            case 2:
                animator.SetInteger("RandomIndex", Random.Range(0, 2));
                break;
        }
    }

}
