/*
 * Heals the first party character that touches the heart and shows a heal effect with the amount
 * actually restored. It then advances heart-pickup quest progress and hides the heart.
 */
using UnityEngine;

public class HealthPickupBehaviour : MonoBehaviour
{
    public int healAmount;
    public AudioEvent pickupSound;

    private AudioSource audioSource;

    void Start()
    {
        // Sound plays on the shared pickup parent's AudioSource because this object is deactivated
        // right after, and an AudioSource on it would stop.
        audioSource = GameObject.FindGameObjectWithTag("PickupParent").GetComponent<AudioSource>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        AnimatedCharacter character = other.gameObject.GetComponent<AnimatedCharacter>();
        if (character != null)
        {
            int healthGiven = character.Heal(healAmount);
            GameObject healEffect = Instantiate(character.healEffectPrefab);
            healEffect.transform.SetParent(character.gameObject.transform);
            healEffect.transform.localPosition = new Vector3(0, 0.8f, 0);
            healEffect.GetComponent<HealEffect>().Init(healthGiven);
            QuestManager.instance.RequestUpdateProgress(QuestDetail.QuestType.PICKUP_HEARTS, 1);
            pickupSound.Play(audioSource);
            
            gameObject.SetActive(false);
        }
    }
}
