/*
 * Moves a 2D enemy over a NavMesh toward the object tagged targetTag, and makes it stop and strike
 * any Portal found in a circle near it. It also takes damage, heals and dies with tweened visuals.
 * Start caches components, sets up the agent and looks up the target. Each frame, Update runs the
 * range check, which either halts the agent and attacks on a cooldown or sends it back toward the
 * target. Damage and healing both play a shader flash on the sprite's material. Death spawns a
 * pooled XP pickup, raises the static OnEnemyDeath event and destroys the object when the
 * shrink-and-dissolve sequence ends.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using Lean.Pool;
using Unity.Cinemachine;

[RequireComponent(typeof(CinemachineImpulseSource))]
public class BaseEnemy : MonoBehaviour, IDamageable
{
    [Header("Stats")]
    public float maxHealth = 50f;
    /// <summary>
    /// Hits without ignoreInvul are dropped for this many seconds after the last such hit; for
    /// example, a hit at time 2.0 blocks the next ones until 2.4.
    /// </summary>
    [SerializeField] protected float invulnerabilityTime = 0.4f;
    public float Speed = 3f;
    public float Damage = 3f;
    /// <summary>
    /// Seconds added to Time.time after each attack before the next one may start, so larger values
    /// attack less often.
    /// </summary>
    [SerializeField] protected float attackSpeed = 1f;
    
    [Header("Attack Settings (Overlap)")]
    [SerializeField] protected LayerMask portalLayer;
    /// <summary>
    /// Local-space offset, turned into world space by TransformDirection, so the attack circle
    /// follows the enemy's rotation.
    /// </summary>
    [SerializeField] protected Vector2 attackOffset; 
    [SerializeField] protected float attackRange = 1.2f; 

    [Header("Visuals (Sway)")]
    [SerializeField] private float swayAngle = 10f;
    [SerializeField] private float swaySpeed = 0.5f;

    [Header("Visuals (Attack Animation)")]
    [SerializeField] protected float attackPunchForce = 0.4f;
    [SerializeField] protected float attackDuration = 0.2f;

    [Header("Visuals (Flash/Colors)")]
    [SerializeField] protected float flashInDuration = 0.05f;
    [SerializeField] protected float flashOutDuration = 0.2f;
    [SerializeField] protected Ease flashEase = Ease.OutQuad;
    [SerializeField] protected Color damageFlashColor = Color.white;
    [SerializeField] protected Color healFlashColor = Color.green;
    
    [Header("Visuals (Death)")]
    [SerializeField] protected float deathDuration = 0.5f;
    [SerializeField] protected Ease deathEase = Ease.InBack;
    [SerializeField] private GameObject xpPrefab;

    [Header("Visuals Ref")]
    [SerializeField] protected Transform visualsTransform;
    protected SpriteRenderer spriteRenderer;
    
    // Sequência de dano
    protected Sequence flashSequence;
    /// <summary>
    /// Shader property IDs are looked up once and shared by all instances, so flashes and dissolves
    /// skip string lookups.
    /// </summary>
    protected static readonly int FlashAmountProp = Shader.PropertyToID("_FlashAmount");
    protected static readonly int FlashColorProp = Shader.PropertyToID("_FlashColor");

    protected static readonly int DissolveAmountProp = Shader.PropertyToID("_DissolveAmount");
    
    protected Sequence deathSequence;
    private Tween swayTween;

    [Header("Navigation")]
    [SerializeField] protected string targetTag = "Player";
    protected Transform target;
    public NavMeshAgent Agent;
    
    protected float currentHealth;
    public float Health => currentHealth;
    
    private float lastDamageTime;
    private float nextAttackTime;

    private CinemachineImpulseSource impulseSource;

    [HideInInspector] public bool isDead = false;
    public bool IsDead => isDead;
    
    private bool isBase = false;
    public bool IsBase => isBase;

    public static System.Action OnEnemyDeath;

    protected virtual void Start()
    {
        currentHealth = maxHealth;
        Agent = GetComponent<NavMeshAgent>();
        impulseSource = GetComponent<CinemachineImpulseSource>();

        if (visualsTransform != null)
        {
            spriteRenderer = visualsTransform.GetComponent<SpriteRenderer>();
        }

        // Stops the agent from rotating the object or aligning it to the XZ plane, which would
        // tilt a 2D sprite.
        Agent.updateRotation = false;
        Agent.updateUpAxis = false;
        Agent.speed = this.Speed;   // Usa a velocidade individual do inimigo
        Agent.acceleration = 999f; // Aceleração instantânea para combate direto
        GameObject targetObj = GameObject.FindGameObjectWithTag(targetTag);
        // With no tagged object, target stays null and Update skips both movement and attacks.
        if (targetObj != null) target = targetObj.transform;
        
        StartSway();
    }

    protected virtual void Update()
    {
        if (isDead || target == null) return;
        // SetDestination needs the agent to be on a NavMesh, so nothing runs until it is placed on
        // one.
        if (!Agent.isOnNavMesh) return;

        CheckAttackRange();
    }

    private void CheckAttackRange()
    {
        // Validação de segurança para evitar erro de hierarquia nula
        if (Agent == null || !Agent.enabled || !Agent.isOnNavMesh) return;

        Vector2 attackPosition = (Vector2)transform.position + (Vector2)transform.TransformDirection(attackOffset);
        Collider2D hitPortal = Physics2D.OverlapCircle(attackPosition, attackRange, portalLayer);

        if (hitPortal != null)
        {
            // Solid State
            Agent.isStopped = true;
            // Zeroing velocity makes the enemy halt at once instead of sliding on after isStopped
            // is set.
            Agent.velocity = Vector3.zero;
            
            if (Time.time >= nextAttackTime)
            {
                // Obtém o componente diretamente da entidade de colisão localizada
                Portal portal = hitPortal.GetComponent<Portal>();
                // A dead portal is not attacked, but the enemy still stands still while it
                // overlaps the portal's collider.
                if (portal != null && !portal.IsDead)
                {
                    AttackPortal(portal);
                }
            }
        }
        else
        {
            // Mobile State
            Agent.isStopped = false;
            // The path is requested again every frame while no portal is in range, so the enemy
            // follows a moving target.
            Agent.SetDestination(target.position);
        }
    }

    public virtual void AttackPortal(Portal portal)
    {
        // The cooldown starts before the hit lands, so the next attack can begin attackSpeed
        // seconds from now.
        nextAttackTime = Time.time + attackSpeed;

        if (visualsTransform != null)
        {
            visualsTransform.DOPunchPosition(Vector3.right * attackPunchForce, attackDuration, 0, 0.1f);
        }
        impulseSource.GenerateImpulse();
        portal.TakeDamage(this.Damage, false, false); // Usa o Damage individual do inimigo
    }
    
    private void StartSway()
    {
         if (visualsTransform == null) return;
         // Rotates to swayAngle and back forever; swaySpeed is the length of one half-swing in
         // seconds, so larger values sway more slowly.
         swayTween = visualsTransform.DOLocalRotate(new Vector3(0, 0, swayAngle), swaySpeed)
             .SetEase(Ease.InOutSine)
             .SetLoops(-1, LoopType.Yoyo);
    }

    public void TakeDamage(float damageAmount, bool isCritical = false, bool ignoreInvul = false)
    {
        if (isDead) return;
        if (!ignoreInvul && Time.time < lastDamageTime + invulnerabilityTime) return;

        // Hits with ignoreInvul neither get blocked nor restart the invulnerability window.
        if (!ignoreInvul) lastDamageTime = Time.time;

        // Health is not clamped and can drop below zero; any value at or below zero triggers
        // Death.
        currentHealth -= damageAmount;

        if (DamagePopupManager.Instance != null)
        {
            Vector3 spawnPosition = transform.position + Vector3.up * 0.5f;
            DamagePopupManager.Instance.CreatePopup(spawnPosition, damageAmount, isCritical ? DamagePopupType.Critical : DamagePopupType.Normal);
        }

        PlayFlash(damageFlashColor);
        if (currentHealth <= 0) Death();
    }
    
    public void TakeBleedDamage(float damageAmount, bool isCritical = false, bool ignoreInvul = false)
    {
        if (isDead) return;
        if (!ignoreInvul && Time.time < lastDamageTime + invulnerabilityTime) return;

        if (!ignoreInvul) lastDamageTime = Time.time;

        currentHealth -= damageAmount;

        if (DamagePopupManager.Instance != null)
        {
            // Unlike TakeDamage, the popup appears at the enemy's own position and always uses the
            // Bleed style, whatever isCritical is.
            DamagePopupManager.Instance.CreatePopup(transform.position, damageAmount, DamagePopupType.Bleed);
        }

        PlayFlash(damageFlashColor);
        if (currentHealth <= 0)
        {
            Death();
        }
    }

    public virtual void Heal(float healValue)
    {
        if (isDead) return;
        // Healing is capped at maxHealth; for example, 45 plus 10 with a maximum of 50 gives 50.
        currentHealth = Mathf.Min(currentHealth + healValue, maxHealth);
        PlayFlash(healFlashColor);
    }

    protected void PlayFlash(Color color)
    {
        if (spriteRenderer == null) return;

        // Kill(true) first completes the running flash, so FlashAmount snaps back to 0 before the
        // new flash starts.
        flashSequence?.Kill(true);
        flashSequence = DOTween.Sequence();

        spriteRenderer.material.SetColor(FlashColorProp, color);

        flashSequence.Append(spriteRenderer.material.DOFloat(1f, FlashAmountProp, flashInDuration));

        flashSequence.Append(spriteRenderer.material.DOFloat(0f, FlashAmountProp, flashOutDuration).SetEase(flashEase));
    }

    public virtual void Death()
    {
        // This guard prevents a second XP drop and a second death event when more hits arrive
        // during the death animation.
        if (isDead) return;
        isDead = true;
        
        GameObject xp = LeanPool.Spawn(xpPrefab, transform.position, Quaternion.identity);
        // Turns the spawned pickup's collider on, if it has one, so a reused pooled instance can
        // be collected.
        if (xp.TryGetComponent<Collider2D>(out var xpCol)) xpCol.enabled = true;
        OnEnemyDeath?.Invoke();

        swayTween?.Kill();
        flashSequence?.Kill();

        // Disabling the agent keeps it from moving the body while the death animation plays.
        if (Agent != null) Agent.enabled = false;

        deathSequence = DOTween.Sequence();

        // Join on an empty sequence makes the shrink and the dissolve run in parallel over
        // deathDuration.
        deathSequence.Join(transform.DOScale(0f, deathDuration).SetEase(deathEase));

        if (spriteRenderer != null)
        {
            deathSequence.Join(spriteRenderer.material.DOFloat(1f, DissolveAmountProp, deathDuration));
        }

        deathSequence.OnComplete(() => {
            Destroy(gameObject);
        });
    }

    protected virtual void OnDestroy()
    {
        // Killing the tweens here stops them from updating a destroyed transform or material.
        swayTween?.Kill();
        flashSequence?.Kill();
        deathSequence?.Kill();
    }
    
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // This is the same point the overlap test uses, so the yellow circle shows the real attack
        // area.
        Vector2 pos = (Vector2)transform.position + (Vector2)transform.TransformDirection(attackOffset);
        Gizmos.DrawWireSphere(pos, attackRange);
    }
    
}
