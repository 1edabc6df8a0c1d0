/*
 * The prefabs of the run, as the project holds them: the hero, enemies and their projectile, pickups, the campfire, terrain
 * tiles and the pooled effects. Those that the data names are registered under their Resources paths, those that the code
 * spawns by name in the pool (TrashMan).
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// A sound asset that plays its clip on the source it is given: the game's AudioEvent assets.
public class SimpleAudioEvent : AudioEvent
{
    /// <summary>
    /// The clip that Play puts on the source. Sound() fills it with a new clip that carries only a
    /// name.
    /// </summary>
    public AudioClip clip;
    public float volume = 1;

    /// <summary>
    /// Play overwrites the clip and volume of the source it is given before starting it. A source
    /// shared by several events therefore plays whichever event called Play last, at that event's
    /// volume.
    /// </summary>
    public override void Play(AudioSource source)
    {
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }
}

/// <summary>
/// The public fields are read by the scene builders in Scenes, such as hero, coin, hitsplat and
/// healthBar. The private ones are reached only through the pool names and Resources paths that
/// Register sets up.
/// </summary>
public static class Prefabs
{
    // Layers of the project (see LayerMask): the ground, the heroes, and the solid feet of enemies, chests and bodies, which
    // stand on the ground and let the heroes through.
    public static readonly int GROUND = LayerMask.NameToLayer("Ground");
    public static readonly int CHARACTER = LayerMask.NameToLayer("Character");
    public static readonly int ACTIVE_CHARACTER = LayerMask.NameToLayer("ActiveCharacter");
    /// <summary>
    /// FEET holds the layer index of "Ignore Raycast". Of the four layers here, Register leaves it
    /// colliding only with GROUND.
    /// </summary>
    public static readonly int FEET = LayerMask.NameToLayer("Ignore Raycast");

    public static GameObject hero, coin, coin5, heart, chest, item, campfire, healthBar, hitsplat, hitParticles, passiveFeedbackText;

    static GameObject missText, bodyPart, textRiser, flatTile, transitionTile, spikesTile, bone, goblin, skeleton, ogre;

    // Builds the prefabs (once) and registers them; the physics settings of the project go with them.
    public static void Register()
    {
        // hero is the last field Build assigns, so it serves as the built flag. A second Register
        // reuses the same prefabs and only repeats the registrations and collision rules. A Build
        // that stopped before its end leaves hero null, and the whole Build runs again.
        if (hero == null) Build();

        // Pooled objects are spawned by these names (TextRiser keeps its own name constant). The
        // terrain and enemy prefabs below are found by the paths the data names.
        TrashMan.Register("MissText", missText);
        TrashMan.Register("BodyPart", bodyPart);
        TrashMan.Register("HitParticles", hitParticles);
        TrashMan.Register(TextRiser.PREFAB_NAME, textRiser);
        Resources.Register("prefabs/terrain/flat", flatTile);
        Resources.Register("prefabs/terrain/transition", transitionTile);
        Resources.Register("prefabs/terrain/spikes", spikesTile);
        Resources.Register("prefabs/enemies/bone", bone);
        Resources.Register("prefabs/enemies/goblin", goblin);
        Resources.Register("prefabs/enemies/skeleton", skeleton);
        Resources.Register("prefabs/enemies/ogre", ogre);

        // Each call turns off collision for one pair of layers. GROUND is in no pair, so heroes
        // and feet boxes both still rest on the tiles. Heroes pass through each other and through
        // every feet box, and feet boxes pass through one another.
        Physics2D.IgnoreLayerCollision(CHARACTER, CHARACTER);
        Physics2D.IgnoreLayerCollision(CHARACTER, ACTIVE_CHARACTER);
        Physics2D.IgnoreLayerCollision(ACTIVE_CHARACTER, ACTIVE_CHARACTER);
        Physics2D.IgnoreLayerCollision(FEET, CHARACTER);
        Physics2D.IgnoreLayerCollision(FEET, ACTIVE_CHARACTER);
        Physics2D.IgnoreLayerCollision(FEET, FEET);
    }

    /// <summary>
    /// Order matters here. Enemy() copies hitParticles and healthBar into each enemy, so both are
    /// built before goblin, skeleton and ogre. hitsplat and passiveFeedbackText are only stored for
    /// the scenes.
    /// </summary>
    static void Build()
    {
        missText = FloatingText("MissText", "Miss");
        bodyPart = BodyPart();
        hitParticles = Kit.Prefab(Kit.Obj("HitParticles").Add<ParticleSystem>().gameObject);
        textRiser = TextRiserPrefab();
        hitsplat = FloatingText("Hitsplat", "");
        passiveFeedbackText = Kit.Prefab(Kit.Obj("PassiveFeedbackText").Add<TextMeshPro>().gameObject);
        healthBar = HealthBarPrefab("HealthBar");

        flatTile = Tile("FlatTile", "sprites/terrain/flat", false);
        transitionTile = Tile("TransitionTile", "sprites/terrain/transition", false);
        spikesTile = Tile("SpikesTile", "sprites/terrain/spikes", true);

        // The enemy projectile has a trigger circle of radius 0.2 that starts disabled, so it
        // registers no contact until something enables the collider.
        bone = Kit.Obj("Bone");
        Kit.SpriteChild(bone.transform, "Sprite", "sprites/enemies/bone");
        bone.Add<Rigidbody2D>();
        var boneCollider = bone.Add<CircleCollider2D>();
        boneCollider.isTrigger = true;
        boneCollider.radius = 0.2f;
        boneCollider.enabled = false;
        bone.Add<EnemyProjectile>();
        Kit.Prefab(bone);
        // Both boxes of an enemy, the trigger and the feet, take the size given here: 0.8 by 1 for
        // goblin and skeleton, 1.2 by 1.6 for the ogre.
        goblin = Enemy("Goblin", "sprites/enemies/goblin", new Vector2(0.8f, 1f));
        skeleton = Enemy("Skeleton", "sprites/enemies/skeleton", new Vector2(0.8f, 1f));
        ogre = Enemy("Ogre", "sprites/enemies/ogre", new Vector2(1.2f, 1.6f));

        // The amount is the coin value: 1 for a single coin, 5 for the pile. Each coin prefab also
        // gets its own AudioSource for its pickup sound.
        coin = Coin("Coin", 1, "sprites/pickups/coin");
        coin5 = Coin("CoinPile", 5, "sprites/pickups/coin_pile");
        heart = Heart();
        chest = Chest();
        item = ItemPickup();
        campfire = Campfire();
        hero = Hero();
    }

    /// <summary>
    /// Each call makes a new sound asset named after its argument, with a new clip of the same
    /// name. No two prefabs share an instance, even when the names match.
    /// </summary>
    public static SimpleAudioEvent Sound(string name)
    {
        var sound = ScriptableObject.CreateInstance<SimpleAudioEvent>();
        sound.name = name;
        sound.clip = new AudioClip { name = name };
        return sound;
    }

    // Text in the world that rises and is despawned after a second (Hitsplat).
    static GameObject FloatingText(string name, string text)
    {
        var go = Kit.Obj(name);
        // The hitsplat is built with empty text, while the miss text always reads "Miss". Both
        // move at speed 1.
        go.Add<TextMeshPro>().text = text;
        go.Add<Hitsplat>().moveSpeed = 1f;
        return Kit.Prefab(go);
    }

    static GameObject TextRiserPrefab()
    {
        var go = Kit.Obj("TextRiser");
        go.Add<TextMeshPro>();
        go.Add<TextRiser>();
        return Kit.Prefab(go);
    }

    static GameObject BodyPart()
    {
        var go = Kit.Obj("BodyPart");
        var part = go.Add<EnemyBodyPart>();
        part.spriteRenderer = go.Add<SpriteRenderer>();
        part.rigidbody2D = go.Add<Rigidbody2D>();
        return Kit.Prefab(go);
    }

    static GameObject HealthBarPrefab(string name)
    {
        // A bar 100 by 12 with no parent. It is filled before it becomes the prefab that every
        // enemy receives as healthPrefab.
        var go = Kit.UI(name, null, 0, 0, 100, 12);
        go.Add<HealthBar>().Fill();
        return Kit.Prefab(go);
    }

    // A tile of tileWidth sprite widths whose root is its left end at terrain height; its top is the ground the heroes run on.
    static GameObject Tile(string name, string sprite, bool hazard)
    {
        // The width in sprite widths that TerrainPiece receives. The ground box below is sized
        // from it, so changing it moves the box's right end as well.
        const int tileWidth = 3;
        var go = Kit.Obj(name);
        go.layer = GROUND;
        Kit.SpriteChild(go.transform, "Sprite", sprite, 0.5f, -0.5f);
        var piece = go.Add<TerrainPiece>();
        piece.tileWidth = tileWidth;
        piece.isHazard = hazard;
        // The ground reaches back under the tiles before it (behindCamera): an enemy or a pickup left behind the camera keeps
        // its ground after those tiles are recycled, until the spawners despawn it.
        const float behindCamera = 12;
        var ground = go.Add<BoxCollider2D>();
        // Worked example: the width is 3 + 12 = 15 and the offset x is (3 − 12) / 2 = −4.5, so the
        // box spans x from −12 to 3 around the root. With height 1 and offset y −0.5, it spans y
        // from −1 to 0, putting its top exactly at the root's height.
        ground.size = new Vector2(tileWidth + behindCamera, 1);
        ground.offset = new Vector2((tileWidth - behindCamera) / 2f, -0.5f);
        // Only hazard tiles get a spikes child. Its 1 by 0.4 trigger is separate from the solid
        // ground box, so a hazard tile is still ground that can be stood on.
        if (hazard)
        {
            var spikes = Kit.Obj("Spikes", go.transform, 1.5f, 0.2f);
            spikes.Add<SpriteRenderer>().sprite = Kit.Sprite("sprites/terrain/spike_row");
            spikes.Add<Spikes>();
            var trigger = spikes.Add<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(1f, 0.4f);
        }
        return Kit.Prefab(go);
    }

    // A solid box on the feet layer: it stands on the ground and does not block the heroes.
    static void Feet(GameObject go, Vector2 size)
    {
        var feet = Kit.Obj("Feet", go.transform);
        feet.layer = FEET;
        // This box is not a trigger, so it is the part that rests on the ground layer. The owner's
        // triggers take the contacts instead.
        feet.Add<BoxCollider2D>().size = size;
    }

    static GameObject Enemy(string name, string sprite, Vector2 size)
    {
        var go = Kit.Obj(name);
        go.Add<SpriteRenderer>().sprite = Kit.Sprite(sprite);
        go.Add<Animator>();
        go.Add<Rigidbody2D>();
        // The hit box is a trigger, so enemies never block the party. The solid feet box of the
        // same size holds the body on the ground.
        var hitBox = go.Add<BoxCollider2D>();
        hitBox.isTrigger = true;
        hitBox.size = size;
        Feet(go, size);
        var enemy = go.Add<EnemyController>();
        enemy.invulnerabilityTime = 0.2f;
        enemy.hitParticles = hitParticles;
        enemy.healthPrefab = healthBar;
        // The bar sits 0.3 above the top of the box. That gives y = 1 / 2 + 0.3 = 0.8 for goblin
        // and skeleton, and 1.6 / 2 + 0.3 = 1.1 for the ogre.
        enemy.healthBarOffset = new Vector2(0, size.y / 2 + 0.3f);
        return Kit.Prefab(go);
    }

    /// <summary>
    /// Returns the object without making it a prefab, so each caller adds its behaviour first and
    /// then calls Kit.Prefab itself.
    /// </summary>
    static GameObject Pickup(string name, string sprite, float radius)
    {
        var go = Kit.Obj(name);
        go.Add<SpriteRenderer>().sprite = Kit.Sprite(sprite);
        go.Add<Rigidbody2D>();
        var trigger = go.Add<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = radius;
        // A pickup thrown from an enemy or a chest lands on the ground and lies there.
        Feet(go, new Vector2(radius, radius));
        return go;
    }

    static GameObject Coin(string name, int amount, string sprite)
    {
        // All three round pickups use radius 0.3, so their feet box is 0.3 by 0.3.
        var go = Pickup(name, sprite, 0.3f);
        go.Add<AudioSource>();
        var coin = go.Add<CoinPickupBehaviour>();
        // GetMask gives a bit mask (1 shifted by the layer index). The GROUND field holds the
        // layer index itself, which a mask field cannot take.
        coin.stopMovementLayerMask = LayerMask.GetMask("Ground");
        coin.moveToHUDSpeed = 0.05f;
        coin.moveToHUDMagnitude = 1f;
        coin.moveToHUDFrequency = 1f;
        coin.pickupSound = Sound("coin");
        coin.amount = amount;
        return Kit.Prefab(go);
    }

    static GameObject Heart()
    {
        var go = Pickup("Heart", "sprites/pickups/heart", 0.3f);
        var heart = go.Add<HealthPickupBehaviour>();
        // The heart heals 25 and has no AudioSource of its own, unlike the coins.
        heart.healAmount = 25;
        heart.pickupSound = Sound("heart");
        return Kit.Prefab(go);
    }

    static GameObject Chest()
    {
        // The chest is built without Pickup because its trigger is a box. The trigger and the feet
        // are both 0.8 by 0.6.
        var go = Kit.Obj("Chest");
        go.Add<SpriteRenderer>().sprite = Kit.Sprite("sprites/pickups/chest");
        go.Add<Rigidbody2D>();
        var trigger = go.Add<BoxCollider2D>();
        trigger.isTrigger = true;
        trigger.size = new Vector2(0.8f, 0.6f);
        Feet(go, new Vector2(0.8f, 0.6f));
        go.Add<ChestPickupBehaviour>().totalSpawnedItems = 3;
        return Kit.Prefab(go);
    }

    static GameObject ItemPickup()
    {
        // The sprite path is null, so the renderer starts with no sprite.
        var go = Pickup("ItemPickup", null, 0.3f);
        go.Add<ItemPickupBehaviour>().stopMovementLayerMask = LayerMask.GetMask("Ground");
        return Kit.Prefab(go);
    }

    // The campfire: a trigger the party reaches first, then a wall that stops it once it has passed the trigger.
    static GameObject Campfire()
    {
        var go = Kit.Obj("Campfire");
        go.Add<SpriteRenderer>().sprite = Kit.Sprite("sprites/town/campfire");
        // Both boxes are 0.5 wide and 4 tall, centred 1 above the root. The trigger's centre is at
        // x −1.5 and the wall's at 2.5. Coming from smaller x, the party enters the trigger at
        // −1.75 and meets the solid wall at 2.25, 4 units later.
        var reached = go.Add<BoxCollider2D>();
        reached.isTrigger = true;
        reached.size = new Vector2(0.5f, 4f);
        reached.offset = new Vector2(-1.5f, 1f);
        var wall = go.Add<BoxCollider2D>();
        wall.size = new Vector2(0.5f, 4f);
        wall.offset = new Vector2(2.5f, 1f);
        var fire = go.Add<Campfire>();
        // A mask of both hero layers, so the wall stops a hero whether or not it is the active
        // one.
        fire.stopMovementLayerMask = LayerMask.GetMask("Character", "ActiveCharacter");
        fire.fire = Kit.SpriteChild(go.transform, "Fire", "sprites/town/fire");
        fire.smoke = Kit.Obj("Smoke", go.transform).Add<ParticleSystem>();
        return Kit.Prefab(go);
    }

    static AttackModule Melee()
    {
        // Each call makes a new attack asset. The hero's melee waits 0.3 on attackDelay and plays
        // the "sword" sound.
        var melee = ScriptableObject.CreateInstance<MeleeAttack>();
        melee.name = "MeleeAttack";
        melee.attackAudio = Sound("sword");
        melee.attackDelay = 0.3f;
        return melee;
    }

    static AttackModule Ultra()
    {
        var ray = ScriptableObject.CreateInstance<RayAttack>();
        ray.name = "UltraAttack";
        ray.particlePrefab = Kit.Prefab(Kit.Obj("UltraRay").Add<ParticleSystem>().gameObject);
        ray.attackTime = 1f;
        ray.attackRate = 0.1f;
        return ray;
    }

    static GameObject Hero()
    {
        var go = Kit.Obj("Hero");
        // A kinematic body is not moved by gravity or by contacts, so the hero moves only through
        // its code. The solid box still collides with the ground.
        go.Add<Rigidbody2D>().isKinematic = true;
        go.Add<BoxCollider2D>().size = new Vector2(0.6f, 1f);
        // The second box is the attack trigger. It is left at its default size and handed to the
        // character below as attackCollider.
        var attackCollider = go.Add<BoxCollider2D>();
        attackCollider.isTrigger = true;
        go.Add<AudioSource>();

        var anchor = Kit.Obj("SpriteAnchor", go.transform);
        anchor.Add<Animator>();
        var sprite = Kit.SpriteChild(anchor.transform, "Sprite", null);

        var hud = Kit.UI("HUD", go.transform, 0, 1.2f, 2, 1).Add<CharacterHUDUI>();
        var bubble = Kit.UI("SpeechBubble", hud.transform, -12, 1);
        hud.speechBubbleParent = bubble;
        hud.speechBubbleImage = bubble.Add<Image>();
        hud.speechBubbleContent = Kit.Label(bubble.transform, "SpeechText");
        // The bubble is hidden only after its image and text are attached, and hud.Fill() runs
        // once all three speech bubble fields are set.
        bubble.SetActive(false);
        hud.Fill();

        var healthBar = Kit.UI("HealthBar", go.transform, 0, 0.8f, 1, 0.15f).Add<HealthBar>().Fill();

        var magnet = Kit.Obj("CoinMagnet", go.transform).Add<CoinMagnet>();
        magnet.collider = magnet.gameObject.Add<CircleCollider2D>();
        magnet.collider.isTrigger = true;
        magnet.collider.radius = 3f;
        // The magnet's trigger circle of radius 3 starts disabled, so it pulls nothing until it is
        // enabled.
        magnet.collider.enabled = false;

        // The heal effect and the dead body are built as roots, not under the hero, and become
        // separate prefabs when they are handed to the character.
        var heal = Kit.Obj("HealEffect");
        heal.Add<HealEffect>().displayDuration = 1f;

        var dead = Kit.Obj("DeadBody");
        dead.Add<SpriteRenderer>();
        var deadBody = Kit.Obj("Body", dead.transform);
        // The dead body's child is on the feet layer, with gravity off and its box disabled. It
        // neither falls nor touches anything until those settings are changed.
        deadBody.layer = FEET;
        var deadCollider = deadBody.Add<BoxCollider2D>();
        deadCollider.size = new Vector2(0.8f, 0.4f);
        deadCollider.enabled = false;
        deadBody.Add<Rigidbody2D>().gravityScale = 0;

        var character = go.Add<AnimatedCharacter>();
        character.spriteAnchor = anchor.transform;
        character.sprite = sprite;
        // This Animator, on the sprite, is the one the character drives. The anchor has a second
        // Animator of its own.
        character.characterAnimator = sprite.gameObject.Add<Animator>();
        // Speed grows from maxSpeed 4 toward cappedMaxSpeed 6 at speedIncreaseRate 0.05. Jumps
        // take off at 12, with jumpSpeedDampening at 0.5.
        character.maxSpeed = 4f;
        character.cappedMaxSpeed = 6f;
        character.jumpTakeOffSpeed = 12f;
        character.speedIncreaseRate = 0.05f;
        character.jumpSpeedDampening = 0.5f;
        character.invulnerabilityTime = 1f;
        character.attack = Melee();
        character.ultraAttack = Ultra();
        character.attackCollider = attackCollider;
        character.jumpAudio = Sound("jump");
        character.hitAudio = Sound("hit");
        character.characterHudui = hud;
        character.healEffectPrefab = Kit.Prefab(heal);
        character.deadPrefab = Kit.Prefab(dead);
        character.healthBar = healthBar;
        character.coinMagnet = magnet;
        character.ultraChargeParticles = Kit.Obj("UltraChargeParticles", go.transform).Add<ParticleSystem>();
        character.damageBoostParticles = Kit.Obj("DamageBoostParticles", go.transform).Add<ParticleSystem>();
        return Kit.Prefab(go);
    }
}
