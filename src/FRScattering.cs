/*
 * Computes wavelength-dependent Rayleigh and Mie scattering coefficients and a sun attenuation
 * colour from the TOD_Sky sun zenith, and publishes them as global shader vectors. Update runs
 * CalculateScatteringConstants, then CalculateSunAttenuation, then SetConstants, which reads the
 * fields the first two write. ExecuteInEditMode makes this run in the editor as well.
 * OnUpdateSettings switches the SCATTERING_ON/SCATTERING_OFF keywords to match whether the
 * component is enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FRScattering : MonoBehaviour {

	/// <summary>
	/// Public, but Update recomputes it every frame while a TOD_Sky is found, so inspector edits do
	/// not last.
	/// </summary>
	public Vector4	m_vBetaRay;
	private Vector4	m_vBetaDashRay;

	public Vector4  m_vBetaMie;
	private Vector4 m_vBetaDashMie;
	
	private Vector4 m_Attenuation;

	public TOD_Sky m_TOD_Sky;
		
	public float angle;
	public Color m_SunColour;
	
	public float m_fInscatteringMultiplier	= 1.0f;	
	public float m_fExtinctionMultiplier	= 1.0f;	
	public float m_betaRayMultiplier		= 0.2f;	
	public float m_betaMieMultiplier		= 1.0f;	
	public float m_fHGg						= 0.8f;
	public float m_distanceScale			= 1.0f;
	public float m_fIntensity				= 1.0f;

	/// <summary>
	/// Read only by CalculateSunAttenuation; the Mie coefficients use their own fixed value.
	/// </summary>
	public int m_Turbidity					= 2;


	// Use this for initialization
	void Start () {	}

	void OnEnable()
	{
		if (m_TOD_Sky == null)
		{
			// Takes the first TOD_Sky in the scene when none is assigned; Update does nothing
			// while this stays null.
			m_TOD_Sky = FindObjectOfType(typeof(TOD_Sky)) as TOD_Sky;			
		}
	}

	public void OnUpdateSettings()
	{
		// Called here so the sky reference is found before the keywords are switched.
		OnEnable();

		if (enabled)
		{
			Shader.EnableKeyword("SCATTERING_ON");
			Shader.DisableKeyword("SCATTERING_OFF");
		}
		else
		{
			Shader.EnableKeyword("SCATTERING_OFF");
			Shader.DisableKeyword("SCATTERING_ON");
		}
	}

	void Update ()
	{
		if(m_TOD_Sky!=null)
		{
			CalculateScatteringConstants();

			// SunZenith is in degrees; the attenuation maths needs radians.
			float fZenith = Mathf.Deg2Rad*m_TOD_Sky.SunZenith;

			CalculateSunAttenuation(fZenith, m_Turbidity);

			angle = m_TOD_Sky.SunZenith;

			SetConstants();
		}
	}

	void SetConstants()
	{
		// Assigning a Vector4 to a Vector3 drops w, so these vectors reach the shader with w = 0.
		Vector3 phaseR1 = m_vBetaRay * m_betaRayMultiplier;//has 1/4*PI
		Vector3 phaseR2 = m_vBetaDashRay * m_betaRayMultiplier;//has 1/4*PI

		Vector3 phaseM1 = m_vBetaMie * m_betaMieMultiplier;//has 1/4*PI
		Vector3 phaseM2 = m_vBetaDashMie * m_betaMieMultiplier;//has 1/4*PI

		Vector3 betaRM = phaseR1 + phaseM1;
		Vector4 vBetaRM = new Vector4(betaRM[0],betaRM[1],betaRM[2],0.0f);
		// Per-channel reciprocal; if both multipliers are 0 the components become infinite.
		Vector4 vOneOverBetaRM = new Vector4(1.0f/vBetaRM[0], 1.0f/vBetaRM[1], 1.0f/vBetaRM[2], 0.0f);

		//Mie phase constants
		float g					= m_fHGg;		
		// For g = 0.8 this packs (0.36, 1.8, 1.6, 0.8).
		Vector4 vg			= new Vector4(1.0f-g*g, 1.0f+g, 2.0f*g, g);
			
		//Extinction vars
		float LOG2E			= 1.0f/Mathf.Log(2.0f);
		// LOG2E is 1/ln 2, about 1.4427.
		Vector4 vDistScalar	= new Vector4(1.0f, LOG2E, 0.5f, m_distanceScale);

		//Multipliers
		float fExt = m_fExtinctionMultiplier;
		float fIn = m_fInscatteringMultiplier;

		Vector4 vMultipliers= new Vector4(fExt, fIn, m_betaRayMultiplier, m_betaMieMultiplier);

		Shader.SetGlobalVector("FRBetaRay",	phaseR1);
		Shader.SetGlobalVector("FRBetaDashRay",		phaseR2);

		Shader.SetGlobalVector("FRBetaMie",			phaseM1);
		Shader.SetGlobalVector("FRBetaDashMie",		phaseM2);

		Shader.SetGlobalVector("FRBetaRM",			vBetaRM);
		Shader.SetGlobalVector("FROneOverBetaRM",	vOneOverBetaRM);

		Shader.SetGlobalVector("FRg", vg);
		Shader.SetGlobalVector("FRValues", vDistScalar);
		Shader.SetGlobalVector("FRTermMultipliers", vMultipliers);

		Shader.SetGlobalVector("FRAttenuation", m_Attenuation);
	}

	void CalculateScatteringConstants()
	{
		//Calculate betaRay
		double n			= 1.003;
		double N			= 2.545e25;
		double pn			= 0.035;

		double pi			= Mathf.PI;

		double[] lamda		= new double[3];      //inverse wavelength
		double[] lamda2		= new double[3];
		double[] lamda4		= new double[3];

		// Stored per metre: 650 nm becomes 1/(650e-9).
		lamda[0]			= 1.0 / (650 * 1e-9);
		lamda[1]			= 1.0 / (570 * 1e-9);
		lamda[2]			= 1.0 / (475 * 1e-9);

		for(int i=0; i<3; i++)
		{
			lamda2[i] = lamda[i] * lamda[i];//square
			lamda4[i] = lamda2[i] * lamda2[i];
		}

		double t			= pi*pi*(n*n-1)*(n*n-1)*(6+3*pn)/(6-7*pn)/N;
		double a			= 8 * t * pi/3;
		// Scales with the inverse fourth power of wavelength, so the blue channel (475) is about
		// 3.5 times the red one (650).
		m_vBetaRay			= new Vector4((float)(a*lamda4[0]), (float)(a*lamda4[1]), (float)(a*lamda4[2]), 1.0f);
		double b			= t/2 ;
		m_vBetaDashRay		= new Vector4((float)(b*lamda4[0]), (float)(b*lamda4[1]), (float)(b*lamda4[2]), 1.0f);

		//Calculate betaMie
		double T			= 2;

		double[] K			= {0.685f, 0.679f, 0.67f};
		//Mie parameter
		double cm           = 0.434;
		// T is fixed at 2 here, giving (13.088 − 6.51)·1e-18 = 6.578e-18, whatever m_Turbidity
		// holds.
		double ct			= (6.544f*T - 6.51f)*1e-18f;
		double c			= cm*ct*(2*pi)*(2*pi)*0.5;

		m_vBetaDashMie		= new Vector4((float)(c*lamda2[0]), (float)(c*lamda2[1]), (float)(c*lamda2[2]), 1.0f);
		double cs			= cm*ct*pi*(2*pi)*(2*pi);
	  
		// Mie terms scale with the inverse square of wavelength, weighted per channel by K.
		Vector4 vK			= new Vector4((float)(K[0]*lamda2[0]), (float)(K[1]*lamda2[1]), (float)(K[2]*lamda2[2]), 1.0f);

		m_vBetaMie			= (float)cs*vK;
	}

	private void CalculateSunAttenuation(float fTheta, int nTurbidity = 2)
	{
		// With turbidity 2: 0.0922 − 0.0459 ≈ 0.0463.
		float fBeta = 0.04608366f*nTurbidity - 0.04586026f;
		// The zenith is converted back to degrees inside Pow; at zenith 0 m is about 0.9995, and
		// it grows as cos falls towards the horizon.
		float m = 1.0f/(Mathf.Cos(fTheta) + 0.15f*Mathf.Pow(93.885f - fTheta/Mathf.PI*180.0f, -1.253f));

		float[] eLambda = new float[3];
		float[] lambda = {0.65f, 0.57f, 0.475f};

		for(int l=0;l<3;l++)
		{
			float v		= Mathf.Exp(-m*0.008735f*Mathf.Pow(lambda[l], -4.08f));
			float exp	= 1.3f;
			// Each channel's attenuation is the product of two exponential falloffs in m, one per
			// term.
			float A		= Mathf.Exp(-m*fBeta*Mathf.Pow(lambda[l], -exp));
			eLambda[l]	= v*A;

			// Under linear colour space the value is raised to 1/2.2 before it is stored.
			if(QualitySettings.activeColorSpace == ColorSpace.Linear)
				eLambda[l] = Mathf.Pow(eLambda[l], 1.0f/2.2f);
		}

		// w carries m_fIntensity to the shader; m_SunColour reuses the rgb with alpha 1.
		m_Attenuation = new Vector4(eLambda[0], eLambda[1], eLambda[2], m_fIntensity);

		m_SunColour = new Color(m_Attenuation.x, m_Attenuation.y, m_Attenuation.z, 1);
	}
}
