using System.Collections;
using System.Threading;
using Obnerel.Extensions;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Снаряд
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// Урон
        /// </summary>
        public float Damage = 10;
        /// <summary>
        /// Ускорение притяжения
        /// </summary>
        public float Gravity = .1f;
        /// <summary>
        /// Время активации коллайдера
        /// </summary>        
        public float Starttime = .05f;
        /// <summary>
        /// Время существования объекта после активации коллайдера
        /// </summary>    
        public float Lifetime = 5f;
        /// <summary>
        /// Эффекты удара
        /// </summary>
        public GameObject HitSimpleParticles;
        /// <summary>
        /// Эффекты удара по персонажу
        /// </summary>
        public GameObject HitParticles;
        /// <summary>
        /// Коллайдер
        /// </summary>
        public Collider Collider;
        /// <summary>
        /// Твердое тело
        /// </summary>
        public Rigidbody Rigidbody;
        /// <summary>
        /// Слои игнорируемые снарядом
        /// </summary>
        public LayerMask Layers;
        /// <summary>
        /// Игнорировать создателя
        /// </summary>
        public bool IgnoreOwner = false;
        /// <summary>
        /// Метки, отключающиеся при полете
        /// </summary>
        public Renderer[] Renderers;
        /// <summary>
        /// Создатель
        /// </summary>
        public IEnumerable Owner { get; protected set; }
        /// <summary>
        /// Игнорировать снаряд
        /// </summary>
        protected bool ignored = false;
        /// <summary>
        /// Активен ли
        /// </summary>
        protected bool started = false;
        /// <summary>
        /// Управляет жизненным циклом
        /// </summary>
        protected CancellationTokenSource LifecycleToken;

        /// <summary>
        /// Инициализация параметров
        /// </summary>
        public virtual void Init(IEnumerable owner, float force)
        {
            // The token has to exist before Lifecycle starts, because Lifecycle reads it. The
            // impulse goes along the current forward, so rotation must be final before Init.
            Owner = owner;
            LifecycleToken = new CancellationTokenSource();
            Lifecycle().Forget();
            Rigidbody.AddForce(transform.forward * force, ForceMode.Impulse);
            UpdateIgnoreOwner(IgnoreOwner);

            // Renderers stay hidden until Starttime passes; Lifecycle shows them together with
            // enabling the collider.
            foreach (Renderer renderer in Renderers)
            {
                renderer.enabled = false;
            }
        }
        protected virtual void FixedUpdate()
        {
            // Extra downward push each physics step. In Force mode the resulting acceleration is
            // Gravity divided by mass.
            Rigidbody.AddForce(Vector3.down * Gravity, ForceMode.Force);
            UpdateIgnoreOwner(IgnoreOwner);
        }
        protected virtual void UpdateIgnoreOwner(bool value)
        {
            // Acts only when the value changes, so the call every FixedUpdate costs nothing after
            // the first. Owner items are cast to Collider.
            if (ignored == value)
                return;

            if (Owner != null)
                foreach (object owner in Owner)
                    Physics.IgnoreCollision(owner as Collider, Collider, value);
            ignored = value;
        }
        protected virtual void OnCollisionEnter(Collision other)
        {
            // Only layers inside the mask are handled; other contacts leave the projectile flying.
            if (!Layers.HasLayer(other.gameObject.layer))
                return;

            // Damage receivers get HitParticles and everything else gets HitSimpleParticles.
            // Either effect is destroyed after 1 second, and the projectile is removed in both
            // cases.
            if (other.gameObject.TryGetComponent(out IDamageReciever reciever))
            {
                reciever.AddDamage(Damage, true, out bool _);
                Destroy(Instantiate(HitParticles, other.contacts[0].point, Quaternion.LookRotation(other.contacts[0].normal)), 1);
            }
            else
                Destroy(Instantiate(HitSimpleParticles, other.contacts[0].point, Quaternion.LookRotation(other.contacts[0].normal)), 1);
            Destroy();
        }
        /// <summary>
        /// Автоматически удаляет снаряд со временем
        /// </summary>
        protected virtual async UniTask Lifecycle()
        {
            // Both delays are created here, so Lifetime counts from Init, not from activation.
            // With 0.05 and 5, the collider turns on at 0.05 s and the object goes at 5 s. Delays
            // use scaled time.
            UniTask start = UniTask.Delay(Starttime.ConvertSecondsToMiliseconds(), false,
                PlayerLoopTiming.Update, LifecycleToken.Token);
            UniTask lifetime = UniTask.Delay(Lifetime.ConvertSecondsToMiliseconds(), false,
                PlayerLoopTiming.Update, LifecycleToken.Token);

            await start;
            started = true;
            foreach (Renderer renderer in Renderers)
            {
                renderer.enabled = started;
            }
            Collider.enabled = true;

            await lifetime;
            Destroy();
        }
        /// <summary>
        /// Уничтожает объект
        /// </summary>
        protected virtual void Destroy()
        {
            Destroy(gameObject);
            // Unity defers Destroy to the end of the frame, so Cancel still runs and stops the
            // pending Lifecycle delays from calling Destroy again.
            LifecycleToken?.Cancel();
        }
        private void OnDestroy()
        {
            // Restores collisions between the owners and this collider.
            UpdateIgnoreOwner(false);
            // Stops the pending Lifecycle delays when destroyed from outside, e.g. on unload.
            LifecycleToken?.Cancel();
        }
    }
}
