using UnityEngine;

/// This script is used to handle the flashing/blinking of objects.
/// Flashing occurs when hit or destroyed, as per the design.
/// Attached to an object that uses a Mesh Renderer, this script will grab
/// the required materials on start and cache them for reuse.
/// The object will alternate between standard and flash/blink materials

public class FlashController : MonoBehaviour
{
	public float m_fFlashTime = 0.1f;
	public Material m_flashMaterial;
	
	private MeshRenderer	m_meshRenderer;
	
	private Material[]  	m_originalMaterials;				// The object's original materials
    private Material[]		m_flashMaterials;					// What materials are to apply in a flash
	private Material[] 		m_darkMaterials;					// The objects morphed "dark" materials if we want em
	
	private float			m_fFlashTimer;						// How many more second to stay blinking
	
    private bool            m_bIsEnabled = true;
	private bool			m_bIsDark = false;
		
	public bool IsEnabled
	{
		get { return m_bIsEnabled; }
		set { m_bIsEnabled = value; }
	}

	void Awake()
	{
		m_meshRenderer = GetComponent<MeshRenderer>();

		if(m_meshRenderer == null)
		{
			enabled = false;
			return;
		}
	}
	
	void Start()
	{
		ResetMaterials();
	}

	/// <summary>
	/// Resets materials.  Disco, is used to get the vehicle materials as default beofre the colour
	/// change in Depot
	/// </summary>
	public void ResetMaterials()
	{
		// yep, it's hacky - but we have to do it somewhere
		if(m_flashMaterial == null)
			m_flashMaterial = LevelManager.Get.m_flashMaterial;
			
			
        // cache the original object's materials
        // Allows us to save a new Mesh instanace and material per object
        m_originalMaterials = m_meshRenderer.sharedMaterials;

        // setup the arrays we need for flashing/blinking
        m_flashMaterials = new Material[m_originalMaterials.Length];

        // Every material slot gets the same flash material so the whole mesh flashes.
        for (int i=0; i<m_flashMaterials.Length; i++)
        {
            m_flashMaterials[i] = m_flashMaterial;
        }
	}

	/// <summary>
	/// Reverts the material - used especially after disco mode has swapped in a new pair of materials
	/// This object library is built in such a way, that we really just need to compare the shared materials
	/// </summary>
	public void RevertMaterial()
	{
		// An active flash is cancelled first, otherwise the flash materials would be captured as
		// the originals.
		if (Time.time < m_fFlashTimer)
			CancelFlash();

	
		m_originalMaterials = m_meshRenderer.sharedMaterials;
	}
	
	/// <summary>
	/// Sets the dark material.  This is used after destruction.  First we flash, then we darken.
	/// </summary>
	/// <param name='darkMaterial'>
	/// Dark material.
	/// </param>
	public void SetDarkMaterial(Material darkMaterial)
	{
		if(darkMaterial == null)
			return;
			
		// Sized from the current slot count; call again if the renderer's slot count changes.
		m_darkMaterials = new Material[m_meshRenderer.sharedMaterials.Length];
		
		for (int i=0; i< m_darkMaterials.Length; i++)
		{
			m_darkMaterials[i] = darkMaterial;
		}
	}
	
	
	#region Flash Logic
	
	void Update ()
	{
        // A timer of zero means no flash is running; this keeps Update from restoring materials
        // every frame.
        if (m_fFlashTimer != 0.0f && Time.time > m_fFlashTimer)
            CancelFlash();		
	}

    public void Flash()
    {
        if (!m_bIsEnabled)
            return;

        m_meshRenderer.sharedMaterials = m_flashMaterials;
        m_fFlashTimer = Time.time + m_fFlashTime;
    }
	
	public void Darken(bool bApply = true)
	{
		if (bApply && m_darkMaterials != null)
		{
	        m_meshRenderer.sharedMaterials = m_darkMaterials;
		} else {
	        m_meshRenderer.sharedMaterials = m_originalMaterials;
		}
		
		// Remembered so a flash that ends while dark returns to the dark materials, not the
		// originals.
		m_bIsDark = bApply;
	}
	
	public void CancelFlash()
	{
		// Without dark materials set, a dark object falls back to its originals.
		if (m_bIsDark && m_darkMaterials != null)
		{
	        m_meshRenderer.sharedMaterials = m_darkMaterials;
		} else {
	        m_meshRenderer.sharedMaterials = m_originalMaterials;
		}
	    m_fFlashTimer = 0.0f;
	}
	#endregion
}
