/*
 * Flashes an enemy red when it is hit. Awake replaces each child mesh material with a fresh
 * Diffuse material that keeps only the name and main texture, and keeps those in
 * flashingMaterials. OnNotifyHit starts one cycle, in which the timer runs out, the materials turn
 * red for damageFlashOnTime, then white, and the cycle ends after damageFlashOffTime. Hits during
 * a cycle or after OnEnemyDead are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Zero Gravity/Effects/EnemyDamageFx")]
public class EnemyDamageFx : MonoBehaviour
{
    #region Private Vars

    private enum FlashState 
    { 
        Off = 0,
        On = 1
    }
    
    /// <summary>
    /// The materials that TintMaterials writes to; SetupMaterials fills it.
    /// </summary>
    private List <Material> flashingMaterials;
    private bool isDead;
    private float toggleTimer;
    private bool isFlashing;
    private FlashState state;

    #endregion

    #region Public Vars

    public List <Material> originalMaterials;
    public List <Material> damageMaterials;
    public float damageFlashOnTime     = 0.25f;
    public float damageFlashOffTime    = 0.15f;
    private int materialsCount;
    #endregion

    private bool IsTimeToToggle
    {
        get { return toggleTimer <= 0; }
    }

    private void Awake()
    {
        // The timer keeps running down between cycles. So the first hit turns red after 0.25 s,
        // and later hits after whatever is left of the 0.15 s off time.
        toggleTimer = damageFlashOnTime;
        isFlashing = false;
        state = FlashState.Off;

        SetupMaterials();
    }

    /// <summary>
    /// Collects the current renderer materials without replacing them.
    /// </summary>
    private void SetupFlashingMaterials()
    {
        flashingMaterials = new List<Material>();
        MeshRenderer[] renderers = gameObject.GetComponentsInChildren <MeshRenderer>();
        foreach (MeshRenderer r in renderers)
        {
            foreach (Material mat in r.materials)
            {
                flashingMaterials.Add(mat);
            }
        }
    }

    private void SetupMaterials()
    {
        flashingMaterials = new List<Material>();
        MeshRenderer[] renderers = gameObject.GetComponentsInChildren <MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            // materials gives a copy of the array: the new one is handed back once filled.
            Material[] materials = renderers[i].materials;
            for (int j = 0; j < materials.Length; j++)
            {
                // Other properties of the source material are not carried over.
                Material mat = new Material(Shader.Find("Diffuse"));
                mat.name = materials[j].name;
                mat.mainTexture = materials[j].mainTexture;
                materials[j] = mat;
                flashingMaterials.Add(materials[j]);
            }
            renderers[i].materials = materials;
        }
    }

    private void OnNotifyHit(float damage)
    {
        // The damage amount plays no part; any hit starts a flash.
        if (isDead || isFlashing) { return; }

        isFlashing = true;
    }

    private void Update()
    {
        if (isFlashing)
        {
            UpdateFlash();
        }
    }

    private void UpdateFlash()
    {
        UpdateFlashTimer();

        if (IsTimeToToggle)
        {
            ToggleDamageFlash();
            ToggleDamageState();
            ResetFlashTimer();

            // A cycle ends after two toggles: red, then back to white.
            if (state == FlashState.Off)
            {
                isFlashing = false;
            }
        }
    }

    private void UpdateFlashTimer()
    {
        toggleTimer -= TimeManager.Instance.MasterSource.DeltaTime;
    }

    private void ToggleDamageFlash()
    {
        if (state == FlashState.Off)
        {
            TintMaterials(Color.red);
        }
        else
        {
            TintMaterials(Color.white);
        }
    }

    /// <summary>
    /// total walks across all renderers' slots in order, so damageMaterials needs at least as many
    /// entries as there are slots.
    /// </summary>
    private void ToggleDamageFlash_SwapMaterials()
    {
        MeshRenderer[] renderers = gameObject.GetComponentsInChildren <MeshRenderer>();

        int total = 0;
        foreach (MeshRenderer r in renderers)
        {
            for (int i = 0; i < r.materials.Length; ++i)
            {
                r.materials[i].name = damageMaterials[total].name;
                r.materials[i] = damageMaterials[total];
                total++;
            }
        }
    }

    private void TintMaterials(Color tintColor)
    {
        foreach (Material mat in flashingMaterials)
        {
            // Writes the shader's _Color, so the texture stays but its tint changes.
            mat.SetColor("_Color", tintColor);
        }
    }

    private void ToggleDamageState()
    {
        if (state == FlashState.Off)
        {
            state = FlashState.On;
        }
        else
        {
            state = FlashState.Off;
        }
    }

    private void ResetFlashTimer()
    {
        if (state == FlashState.On)
        {
            toggleTimer = damageFlashOnTime;
        }
        else
        {
            toggleTimer = damageFlashOffTime;
        }
    }

    private void OnEnemyDead() 
    {
        isDead = true;
    }
}
