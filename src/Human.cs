/*
 * Drives an NPC by choosing one of three behaviours each frame from CanAttack and the global
 * PlayerAlly flag. In attack mode it chases and blocks after repeated hits, and it swings with
 * alternating attacks. In panic mode it flees to ExitPortal or surrenders in a mercy pose, and in
 * calm mode it idles, waves and starts its default dialog. Animation events, forwarded by
 * HumanAnimationProxy, call FinishAttack to hurt the player and EndAttack to end the swing.
 * AddDamage takes hits from the player, and death freezes the Animator, fades a glow on
 * DeadRenderers, spawns a particle and destroys the object. Player and its abilities must exist
 * before Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Obnerel.Gameplay;
using Obnerel.Gameplay.Dialogs;
using Obnerel.Extensions;

//Имитация ИИ (не настоящий ИИ, просто динамика "фаз" и реакций)
public class Human : MonoBehaviour, IDamageReciever
{
    // Animation Values
    static readonly int SpeedHash = Animator.StringToHash("Speed");
    /// <summary>
    /// The State integer is 0 for calm, 1 for attack and 2 for panic, as the behaviours set it.
    /// </summary>
    static readonly int BlockHash = Animator.StringToHash("Block");
    static readonly int StateHash = Animator.StringToHash("State");
    static readonly int WavingHash = Animator.StringToHash("Waving");
    static readonly int MercyHash = Animator.StringToHash("Mercy");

    // Movement settings
    public float AttackSpeed;           // Скорость при атаке
    public float CalmSpeed;             // Calm state movement speed
    public float PanicSpeed;            // Panic state movement speed
    /// <summary>
    /// In attack mode it only faces the player and starts no new swing; in panic mode it stops
    /// fleeing. It is toggled by EnableForceStop and DisableForceStop.
    /// </summary>
    public bool ForceStop = false;          // Force stop the enemy


    // Attack settings
    public bool CanAttack = false;   // Can start attack
    public bool AlwaysSurrender = false;// Будет сдаваться при появлении
    /// <summary>
    /// When set, MercyDialog is started once, the first time the surrendering NPC has had the
    /// player within PanicSurrenderDialogDistance, so MercyDialog must then be assigned.
    /// </summary>
    public bool AutoShowSurrenderDialog = false;
    public float AttackDelay = 0.5f;        // Time between attacks

    // Dialog settings
    public float CalmDefaultDialogDistance = 10f; // Дистанция при которой появится диалог

    // Blocking settings
    public int DamageCountToBlock = 2;

    /// <summary>
    /// damageCount rises by 1 per hit and drains by PassiveDamageCountReducing per second. Above
    /// DamageCountToBlock an attacking NPC starts blocking, and while blocking, a count above this
    /// value breaks the guard into a stun. With the defaults, three quick hits (3 &gt; 2) raise the
    /// block.
    /// </summary>
    public int DamageCountToUnblock = 5;
    /// <summary>
    /// The block also drops on its own once this many seconds pass without a hit.
    /// </summary>
    public float TimeToUnblock = 5;

    public float CalmSeeDistance = 10f; // Calm state see player
    public float AttackSeeDistance = 10f; // Атакует если игрок ближе этого расстояния
    public float PanicSeeDistance = 10f; // Бежит если игрок дальше этого расстояния
    public float PanicSurrenderDistance = 3f; // Сдаётся если игрок ближе этого расстояния
    public float PanicSurrenderDialogDistance = 2f; // Сдаётся если игрок ближе этого расстояния
    public float StartAttackDistance = 1f; // Начинает атаковать если ближе этого расстояния
    /// <summary>
    /// Used only in FinishAttack, as the reach within which a swing lands when it connects. The
    /// margin over StartAttackDistance still lets it hit a player who has stepped back a little.
    /// </summary>
    public float FinishAttackDistance = 1.5f; // Заканчивает атаковать если дальше этого расстояния

    // Dead color settings
    public Color DeadEmissionColor;
    public Renderer[] DeadRenderers;
    public GameObject DeadParticle;
    /// <summary>
    /// Seconds the death glow takes to fade in; DeadColorAfterTime is the pause after it before the
    /// particle spawns and the object is destroyed.
    /// </summary>
    public float DeadColorTime;
    public float DeadColorAfterTime;

    // Exit settings
    public Transform ExitPortal;

    // Weapon
    public GameObject Weapon;

    // Health settings
    public float Health = 100f;
    public float Damage = 10f;
    /// <summary>
    /// Units of damageCount drained per second.
    /// </summary>
    public float PassiveDamageCountReducing = 0.5f;// Уменьшение заблокированного урона (время)

    // Animation
    public float StunTime = 1.5f;

    public float MercyLerp = 0.2f;
    public float WavingLerp = 0.5f;
    public float BlockLerp = 0.15f;

    // References
    public Animator Anim;
    public UnityEngine.AI.NavMeshAgent Agent;
    /// <summary>
    /// Must be assigned before Start, which looks up its health and ammunition abilities.
    /// </summary>
    public EntityPlayer Player;
    public AudioSource AttackSource;
    public AudioSource BlockSource;
    public AudioSource DeadSource;
    public Dialog DefaultDialog;
    public Dialog MercyDialog;

    // Logics
    private float lastAttack;
    /// <summary>
    /// Time of the last stun; IsStunned compares against it.
    /// </summary>
    private float lastStun;
    /// <summary>
    /// Time of the last hit, blocked or not, which starts the TimeToUnblock countdown.
    /// </summary>
    private float lastDamageTime;

    /// <summary>
    /// The smallest distance seen while surrendering. It is never reset, so the mercy pose level
    /// already reached is kept even if the player backs away.
    /// </summary>
    private float surrenderClosestDistance = float.MaxValue;
    private float damageCount;
    private bool isAttacking;
    private bool isBlocking;
    private bool isFear;
    /// <summary>
    /// Starts at 2 so the first toggle in StartAttack picks Attack1.
    /// </summary>
    private int nextAttackIndex = 2;
    private bool surrender, surrenderDialogBeen, defaultDialogBeen;

    private AbillityHealth abillityHealth;
    private AbillityAmmunition abillityAmmunition;

    /// <summary>
    /// While blocking, hits report None instead of Meat.
    /// </summary>
    public DamageRecieverMaterial Material => isBlocking == false ? DamageRecieverMaterial.Meat : DamageRecieverMaterial.None;
    /// <summary>
    /// Recomputed on every read, so each use within a frame sees the current positions.
    /// </summary>
    public float DistanceToPlayer => Vector3.Distance(transform.position, Player.transform.position);
    public bool IsDead => Health <= 0f;

    private void Start()
    {
        abillityHealth = Player.FindAbillity<AbillityHealth>();
        abillityAmmunition = Player.FindAbillity<AbillityAmmunition>();
    }

    /// <summary>
    /// The early return on death also keeps every behaviour from touching the Animator or agent
    /// during DeadAnimation.
    /// </summary>
    protected void Update()
    {
        if (IsDead== true)
        {
            return;
        }

        // Выброс заблокированного урона
        damageCount -= PassiveDamageCountReducing * Time.deltaTime;

        // Floors the count at zero. For example, a count of 0.2 with a 0.5 per second drain over a
        // 0.5 s frame would reach -0.05 and is clamped to 0.
        if (damageCount < 0)
        {
            damageCount = 0;
        }
     

        // Является ли враждебным или мирным
        if (CanAttack && GameManager.Instance.PlayerAlly == false)
        {
            // The mode is chosen fresh each frame. An ally player keeps every NPC calm, whatever
            // CanAttack says; otherwise CanAttack picks attack or panic, so clearing it (as
            // Level3Helper does) turns a fighter into a fleer at once.
            AttackBehaviour();
        }
        else if(CanAttack == false && GameManager.Instance.PlayerAlly == false)
        {
            PanicBehaviour();
        }
        else
        {
            CalmBehaviour();
        }

        // Normalised speed for the locomotion blend, for example velocity 2 with agent speed 4
        // gives 0.5; a disabled agent reads as standing.
        Anim.SetFloat(SpeedHash, Agent.enabled ? Agent.velocity.magnitude / Agent.speed : 0f);

        // Eases the block blend toward 1 or 0 to follow the blocking state.
        Anim.SetFloat(BlockHash, MathE.LerpTo(Anim.GetFloat(BlockHash), isBlocking ? 1f : 0f, Time.deltaTime, BlockLerp, MathE.InterpolationType.EaseOut));
    }

    // Поведение агрессивного врага
    protected void AttackBehaviour()
    {
        // The weapon is shown only in attack mode; calm and panic hide it.
        if(Weapon != null)
        {
            Weapon.SetActive(true);
        }

        bool seePlayer = DistanceToPlayer <= AttackSeeDistance;

        Anim.SetInteger(StateHash, 1);
        // Animation playback and agent speed share the same slow-down factor, so movement and
        // animation stay in step.
        Anim.speed = GetTargetSpeed();
        Agent.speed = AttackSpeed * GetTargetSpeed();

        // For example, with the last hit at 10 s and TimeToUnblock 5, the block drops after 15 s.
        if (TimeToUnblock + lastDamageTime < Time.time)
        {
            isBlocking = false;
        }

        if (seePlayer) //Если видит игрока
        {
            // A block never starts in the middle of a swing, and resetting the count makes the
            // later guard break count only hits taken while blocking.
            if (damageCount > DamageCountToBlock && !isBlocking && !isAttacking)
            {
                isBlocking = true;
                damageCount = 0;
            }

            // Blocking, stunned or forced to stop, it holds still and turns to the player without
            // attacking.
            if (isBlocking || IsStunned() || ForceStop)
            {
                Agent.enabled = false;
                LookAtPlayer();

                return;
            }
            else
            {
                Agent.enabled = true;
                Agent.SetDestination(Player.transform.position);

                if (DistanceToPlayer <= StartAttackDistance)
                {
                    // Stopping the agent in reach keeps it from pushing into the player while it
                    // swings.
                    Agent.enabled = false;

                    if (!isAttacking)
                    {
                        // lastAttack is set in FinishAttack, so the delay counts from the moment a
                        // swing resolves, not from when it started.
                        if (lastAttack + AttackDelay < Time.time)
                        {
                            StartAttack();
                        }
                    }

                    LookAtPlayer();

                    return;
                }
            }
        }
        else //Если не видит игрока
        {
            // Out of sight range it simply stands; no search or patrol is done.
            Agent.enabled = false;


            return;
        }
    }

    // Поведение спокойного врага
    protected void CalmBehaviour()
    {
        if (Weapon != null)
        {
            Weapon.SetActive(false);
        }

        bool seePlayer = DistanceToPlayer <= CalmSeeDistance;

        Anim.SetInteger(StateHash, 0);
        Anim.speed = GetTargetSpeed();
        Agent.speed = CalmSpeed * GetTargetSpeed();
        // The agent is always off in calm mode, so calm NPCs never walk.
        Agent.enabled = false;

        // It waves only while the player is in sight, a default dialog exists and that dialog has
        // not yet played.
        Anim.SetFloat(WavingHash, MathE.LerpTo(Anim.GetFloat(WavingHash), seePlayer && DefaultDialog != null && defaultDialogBeen == false ? 1f : 0f, Time.deltaTime, WavingLerp, MathE.InterpolationType.EaseOut));

        // The default dialog plays once per NPC, triggered by a strict less-than check, while the
        // waving range is inclusive.
        if (DistanceToPlayer < CalmDefaultDialogDistance && defaultDialogBeen == false && DefaultDialog != null)
        {
            defaultDialogBeen = true;
            DefaultDialog.StartDialog();
        }

        if (seePlayer)
        {
            LookAtPlayer();
        }
    }

    // Поведение испуганого
    protected void PanicBehaviour()
    {
        if (Weapon != null)
        {
            Weapon.SetActive(false);
        }

        bool seePlayer = DistanceToPlayer <= PanicSeeDistance;
        // The latched surrender flag keeps it surrendering after the player steps back outside
        // PanicSurrenderDistance.
        bool surrend = surrender || DistanceToPlayer <= PanicSurrenderDistance || AlwaysSurrender;

        Anim.SetInteger(StateHash, 2);
        Anim.speed = GetTargetSpeed();
        Agent.speed = PanicSpeed * GetTargetSpeed();

        if (seePlayer && !surrend && !ForceStop)
        {
            Agent.enabled = true;
            // It flees toward ExitPortal while the mercy pose fades back to 0.
            Agent.SetDestination(ExitPortal.transform.position);


            Anim.SetFloat(MercyHash, MathE.LerpTo(Anim.GetFloat(MercyHash), 0f, Time.deltaTime, MercyLerp, MathE.InterpolationType.Linear));
        }
        else if(!seePlayer & surrend)
        {
            // With the player out of sight, the latched surrender is released, so a later approach
            // from outside surrender range makes it flee again. The Mercy value is left as it is
            // this frame.
            surrender = false;
        }
        else if(surrend)
        {
            Agent.enabled = false;
            // It latches surrender and faces the player, and the pose level comes from the closest
            // approach so far.
            surrender = true;
            LookAtPlayer();

            if(surrenderClosestDistance > DistanceToPlayer)
            {
                surrenderClosestDistance = DistanceToPlayer;
            }

            // With the defaults 3 and 2, a closest approach of 2.5 gives 0.25 and one of 1.5 gives
            // 0.75. Full mercy of 1 needs the dialog already shown or auto-show off, the player
            // under 2 right now, and SetFear called.
            float value = 0f;

            if (surrenderClosestDistance < PanicSurrenderDistance)
            {
                value = 0.25f;

                if (surrenderClosestDistance < PanicSurrenderDialogDistance)
                {
                    value = 0.75f;

                    // On the frame the mercy dialog starts, the value stays 0.75; 1 is possible
                    // only on later frames.
                    if(surrenderDialogBeen == false && AutoShowSurrenderDialog)
                    {
                        MercyDialog.StartDialog();
                        surrenderDialogBeen = true;
                    }
                    else if(DistanceToPlayer < PanicSurrenderDialogDistance && isFear)
                    {
                        value = 1f;
                    }
                }
            }

            // Передача значения анимации
            Anim.SetFloat(MercyHash, MathE.LerpTo(Anim.GetFloat(MercyHash), value, Time.deltaTime, MercyLerp, MathE.InterpolationType.Linear));
        }
        else
        {
            // Reached when forced to stop while not surrendering, or when the player is out of
            // sight and not surrendering: it stands, faces the player and drops the mercy pose.
            Agent.enabled = false;
            LookAtPlayer();

            // Передача значения анимации
            Anim.SetFloat(MercyHash, MathE.LerpTo(Anim.GetFloat(MercyHash), 0f, Time.deltaTime, MercyLerp, MathE.InterpolationType.Linear));
        }
    }

    public bool IsStunned()
    {
        // True for StunTime seconds after the last Stun call.
        return lastStun + StunTime > Time.time;
    }

    public void SetFear()
    {
        // One way: nothing here clears fear again.
        isFear = true;
    }

    protected void LookAtPlayer()
    {
        Vector3 direction = (Player.transform.position - transform.position).normalized;
        // Flattening after normalising keeps only the yaw, so the NPC never tilts toward a player
        // above or below it.
        direction.y = 0f;

        transform.rotation = Quaternion.LookRotation(direction);
    }

    #region Attack

    /// <summary>
    /// Alternates between the Attack1 and Attack2 triggers. isAttacking stays true until EndAttack,
    /// Stun or a blocked hit clears it, and AttackBehaviour starts no new swing meanwhile.
    /// </summary>
    public void StartAttack()
    {
        isAttacking = true;
        nextAttackIndex = nextAttackIndex == 2 ? 1 : 2;
        Anim.SetTrigger("Attack" + nextAttackIndex);
    }

    public void FinishAttack()
    {
        // The attack delay restarts here even when the swing misses.
        lastAttack = Time.time;

        if (DistanceToPlayer <= FinishAttackDistance)
        {
            bool parried = false;
            // The hit is offered as blockable to the player's health. A parry stuns this NPC, and
            // the hit sound plays only for damage that landed without a parry.
            bool damaged = abillityHealth.AddDamage(Damage, true, out parried);

            if (parried == true)
            {
                Stun();
            }

            if (damaged && parried == false)
            {
                AttackSource.Play();
            }

            return;
        }
    }

    public void EndAttack()
    {
        isAttacking = false;
    }

    #endregion

    public void EndDead()
    {
        // Only deactivates the object; destruction after death is done by DeadAnimation.
        gameObject.SetActive(false);
    }


    #region Damage/Dead

    public void Stun()
    {
        // Cancels the current swing and fires the stagger animation; IsStunned stays true for
        // StunTime.
        isAttacking = false;
        lastStun = Time.time;
        Anim.SetTrigger("Block2");
    }

    /// <summary>
    /// Returns whether health was reduced. Dead NPCs and blocked hits return false, and parried is
    /// always reported false.
    /// </summary>
    public bool AddDamage(float damage, bool canBlock, out bool parried)
    {
        parried = false;

        if (IsDead == true)
        {
            return false;
        }

        // Outside attack state, read back from the Animator State value, any hit is raised to full
        // Health, so calm or panicking NPCs die in one hit.
        if (Anim.GetInteger(StateHash) != 1)
        {
            damage = Health;
        }

        // Every hit counts toward blocking and resets the unblock timer, even hits that are then
        // blocked.
        damageCount += 1;
        lastDamageTime = Time.time;

        if (canBlock && isBlocking)
        {
            isAttacking = false;

            BlockSource.Play();

            // The count restarted at 0 when the block began, so with the default 5 the sixth quick
            // blocked hit breaks the guard and stuns; drain between hits can push this later.
            if (damageCount > DamageCountToUnblock)
            {
                isBlocking = false;
                damageCount = 0;

                Stun();
            }
            else
            {
                Anim.SetTrigger("Block1");
            }

            return false;
        }

        Health -= damage;

        if (IsDead == true)
        {
            Dead();
        }

        return true;
    }

    public void Dead()
    {
        isAttacking = false;

        // Forcing Health to 0 makes IsDead true even when Dead is called directly, which stops
        // Update from running.
        Health = 0;

        // Speed 0 freezes the Animator on its current pose.
        Anim.speed = 0f;
        Agent.enabled = false;
        DeadSource?.Play();
        StartCoroutine(DeadAnimation());
    }

    /// <summary>
    /// Clones each renderer's shared materials so the glow changes only this NPC, not assets shared
    /// with others, then fades emission from black to DeadEmissionColor. After that it waits,
    /// spawns DeadParticle one unit above, destroys the clones and then the GameObject.
    /// </summary>
    public IEnumerator DeadAnimation()
    {
        // Create backup of original materials
        Material[][] originalMaterials = new Material[DeadRenderers.Length][];
        Material[][] duplicatedMaterials = new Material[DeadRenderers.Length][];

        for (int i = 0; i < DeadRenderers.Length; i++)
        {
            // Null renderers leave null slots that the fade loop and the cleanup both skip.
            if (DeadRenderers[i] == null)
            {
                continue;
            }

            // Store original shared materials
            originalMaterials[i] = DeadRenderers[i].sharedMaterials;

            // Create instances
            Material[] materials = DeadRenderers[i].sharedMaterials;
            duplicatedMaterials[i] = new Material[materials.Length];
            for (int j = 0; j < materials.Length; j++)
            {
                if (materials[j] != null)
                {
                    duplicatedMaterials[i][j] = new Material(materials[j]);
                    duplicatedMaterials[i][j].SetColor("_EmissionColor", Color.black); // Set initial emission
                }
            }

            // Assign duplicated materials to the renderer
            DeadRenderers[i].sharedMaterials = duplicatedMaterials[i];
        }

        // Smoothly lerp the emission color of the duplicated materials
        float elapsedTime = 0f;
        // With DeadColorTime 0 the loop is skipped and emission stays black.
        while (elapsedTime < DeadColorTime)
        {
            elapsedTime += Time.deltaTime;
            // For example, with DeadColorTime 2 and 1 s elapsed, t is 0.5 and the colour is
            // halfway. SmoothStep clamps t, so the last frame's overshoot past 1 still gives the
            // full colour.
            float t = elapsedTime / DeadColorTime;
            float smoothStepT = Mathf.SmoothStep(0f, 1f, t); // Smooth step interpolation

            Color currentEmissionColor = Color.Lerp(Color.black, DeadEmissionColor, smoothStepT);

            for (int i = 0; i < DeadRenderers.Length; i++)
            {
                if (DeadRenderers[i] == null || duplicatedMaterials[i] == null)
                {
                    continue;
                }

                foreach (Material material in duplicatedMaterials[i])
                {
                    if (material != null)
                    {
                        material.SetColor("_EmissionColor", currentEmissionColor);
                    }
                }
            }

            yield return null; // Wait until the next frame
        }

        // Wait for additional time before destroying
        yield return new WaitForSeconds(DeadColorAfterTime);

        // Spawn particle effect
        Instantiate(DeadParticle, transform.position + Vector3.up, transform.rotation);

        yield return null;

        // Destroy the duplicated materials

        for (int i = 0; i < DeadRenderers.Length; i++)
        {
            if (duplicatedMaterials[i] != null)
            {
                foreach (Material material in duplicatedMaterials[i])
                {
                    if (material != null)
                    {
                        Destroy(material);
                    }
                }
            }
        }

        // After the coroutine finishes, destroy the GameObject
        Destroy(gameObject);
    }

    #endregion

    public float GetTargetSpeed()
    {
        // Gives 0.25 while the player is smoking the cigarette whose Id is 4, otherwise 1. For
        // example, an AttackSpeed of 4 becomes 1, and animations play at a quarter speed.
        return abillityAmmunition.IsSmoking == true && abillityAmmunition.Cigarette.Id == 4 ? 0.25f : 1f;
    }

    public void EnableForceStop()
    {
        ForceStop = true;
    }

    public void DisableForceStop()
    {
        ForceStop = false;
    }
}
