using UnityEngine;

/// <summary>
/// Test harness that writes inspector values to the State, Speed, Mercy, Block and Waving
/// parameters each frame, with one method per trigger so they can be fired by hand. These are the
/// parameter and trigger names Human drives.
/// </summary>
public class TestAnimation : MonoBehaviour
{
    public Animator anim;

    public int state;
    public float speed;
    public float mercy;
    public float block;
    public float waving;

    private void Update()
    {
        // Set every frame, so inspector edits show up live.
        anim.SetInteger("State", state);
        anim.SetFloat("Speed", speed);
        anim.SetFloat("Mercy", mercy);
        anim.SetFloat("Block", block);
        anim.SetFloat("Waving", waving);
    }

    public void Attack1()
    {
        anim.SetTrigger("Attack1");
    }

    public void Attack2()
    {
        anim.SetTrigger("Attack2");
    }

    public void Block1()
    {
        anim.SetTrigger("Block1");
    }

    public void Block2()
    {
        anim.SetTrigger("Block2");
    }
}
