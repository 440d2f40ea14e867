/*
 * Sets up and animates how a quiz question image is revealed on a RawImage. Init chooses the
 * material for the reveal Type, seeds its shader values, and loads the question texture, plus the
 * answer texture for TwoPhoto. UpdateParams is then called repeatedly with a limit and a time to
 * move the mosaic level, the bars or the circle points. ShowAnswerImage ends the reveal. Later
 * calls read the type and bar width stored by Init, so Init must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuizImage : MonoBehaviour
{
    /// <summary>
    /// The values also serve as material indexes, materials[type - 1], so TwoBarHMask needs an
    /// array of at least seven entries. None is never used as an index.
    /// </summary>
    public enum Type : int
    {
        None = 0,
        Mosaic = 1,
        TwoPhoto = 2,

        BarVMask = 3,
        BarHMask = 4,
        CircleMask = 5,

        TwoBarVMask = 6,
        TwoBarHMask = 7
    }

    private const int MOSAIC_MAX_VALUE = 70;
    private const int MOSAIC_MIN_VALUE = 15;

    private const float BAR_POSITION_VALUE = -1f;
    private const float BAR_WIDTH_VALUE = 0.033333335f;

    private const float CIRCLE_POSITION_X_VALUE = -1f;
    private const float CIRCLE_POSITION_Y_VALUE = -1f;
    private const float CIRCLE_RADIUS_VALUE = 0.125f;
    private const float CIRCLE_IMAGE_WIDTH_VALUE = 500f;
    private const float CIRCLE_IMAGE_HEIGHT_VALUE = 256f;

    public Material[] materials;

    private Type mType;
    private Texture2D mAnswerTexture;
    private float mNormalizedBarWidth;

    QuizImages quizImages = new QuizImages();
    
    public void Init(Type type, int quizLevel, string questionImageName, string answerImageName)
    {
        this.mType = type;
        this.gameObject.GetComponent<RawImage>().texture = null;
        
        switch (this.mType)
        {
            case Type.Mosaic:
            {
                this.gameObject.GetComponent<RawImage>().material = this.materials[(int)this.mType - 1];
                this.gameObject.GetComponent<RawImage>().material.SetFloat("_BlockNum", MOSAIC_MIN_VALUE);
                break;
            }
            case Type.TwoPhoto:
            {
                this.gameObject.GetComponent<RawImage>().material = null;
                break;
            }
			case Type.BarVMask:
			case Type.BarHMask:
            case Type.TwoBarVMask:
            case Type.TwoBarHMask:
			{
				// Two-bar types use the base width for each bar, and single-bar types use double
				// it, about 0.0667 of the image.
				if (this.Is2MaskBars())
				{
					this.mNormalizedBarWidth = BAR_WIDTH_VALUE;
				}
				else 
				{
					this.mNormalizedBarWidth = BAR_WIDTH_VALUE * 2;
				}

				this.gameObject.GetComponent<RawImage>().material = this.materials[(int)this.mType - 1];
				// The value -1 lies outside the 0 to 1 range that UpdateParams produces later.
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Position", BAR_POSITION_VALUE);
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Position2", BAR_POSITION_VALUE);
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Width", this.mNormalizedBarWidth);

				break;
			}
			case Type.CircleMask:
			{
				this.gameObject.GetComponent<RawImage>().material = this.materials[(int)this.mType - 1];
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Point1X", CIRCLE_POSITION_X_VALUE);
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Point1Y", CIRCLE_POSITION_Y_VALUE);
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Point2X", CIRCLE_POSITION_X_VALUE);
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Point2Y", CIRCLE_POSITION_Y_VALUE);
				this.gameObject.GetComponent<RawImage>().material.SetFloat("_Radius", CIRCLE_RADIUS_VALUE);

				break;
			}
        }

        this.LoadQuestionImage(questionImageName);

        // Only TwoPhoto loads a second texture; every other type reveals by removing the material.
        if (this.mType == Type.TwoPhoto)
        {
            this.LoadAnswerImage(answerImageName);
        }
    }

    public void UpdateParams(float choiceLimitTime, float time)
    {
       // None and TwoPhoto have no animated values, so nothing changes for them.
       switch (this.mType)
        {
            case Type.Mosaic:
            {
                this.SetMosaicImageParam(choiceLimitTime, time);
                break;
            }
			case Type.BarVMask:
			case Type.BarHMask:
            case Type.TwoBarVMask:
            case Type.TwoBarHMask:
			{
				this.SetBarMaskImageParam(choiceLimitTime, time);
				break;
			}
			case Type.CircleMask:
			{
				this.SetCircleMaskImageParam(choiceLimitTime, time);
				break;
			}
        }
    }

    public void ShowAnswerImage()
    {
        if (this.mType == Type.TwoPhoto)
        {
            this.gameObject.GetComponent<RawImage>().texture = this.mAnswerTexture;
        }
        else
        {
            // Every type other than TwoPhoto, None included, ends up showing the plain question
            // texture with no material.
            this.gameObject.GetComponent<RawImage>().material = null;
        }
    }

    public void LoadQuestionImage(string imageName) 
    {
        Texture2D texture = quizImages.GetTexture(imageName);
        this.gameObject.GetComponent<RawImage>().texture = texture;
        // SetNativeSize resizes the RectTransform to the texture's pixel size, so the layout
        // follows each image.
        this.gameObject.GetComponent<RawImage>().SetNativeSize();

		// For these types the shader's _Width is multiplied by height/width: 0.0667 on a 512×256
		// texture becomes 0.0333. mNormalizedBarWidth itself stays the same, and a null texture
		// throws here.
		if(this.mType == Type.BarVMask || this.mType == Type.CircleMask || this.mType == Type.TwoBarVMask)
        {
			var width = (this.mNormalizedBarWidth * texture.height) / texture.width;
			this.gameObject.GetComponent<RawImage>().material.SetFloat("_Width", width);
        }
    }

    public void LoadAnswerImage(string imageName) 
    {
        this.mAnswerTexture = quizImages.GetTexture(imageName);
    }

    private void SetMosaicImageParam(float choiceLimitTime, float time)
    {
        // The ratio is 1 at time 0 and 0 at the limit. Ratio 1 gives 70, ratio 0.25 gives 15 + 55
        // × 0.125 = 21.875, and ratio 0 gives 15. A time past the limit gives a negative ratio,
        // for which Pow returns NaN; a zero limit also yields NaN.
        var ratio = (choiceLimitTime - time) / choiceLimitTime;
        var param = MOSAIC_MIN_VALUE + ((MOSAIC_MAX_VALUE - MOSAIC_MIN_VALUE) * Mathf.Pow(ratio, 1.5f));
        this.gameObject.GetComponent<RawImage>().material.SetFloat("_BlockNum", param);
    }

	private void SetBarMaskImageParam(float totalTime, float time)
    {
        var normalizedTime = (totalTime - time) / totalTime;

		// For normalizedTime from 0 to 1, every position stays between halfBarWidth and 1 −
		// halfBarWidth.
		var barRange = 1 - this.mNormalizedBarWidth;
		var halfBarWidth = this.mNormalizedBarWidth / 2;

		if(this.Is2MaskBars())
		{
			// The first bar sweeps across once as normalizedTime goes from 0 to 1. The second goes
			// from the far end to the near end by 0.5 and then back.
			var position1 = (barRange * normalizedTime) + halfBarWidth;
			this.gameObject.GetComponent<RawImage>().material.SetFloat("_Position", position1);
			
			var position2 = 0f;
			if (normalizedTime < 0.5f)
			{
				position2 = 1 - ((barRange * normalizedTime * 2) + halfBarWidth);
			}
			else 
			{
				position2 = (barRange * (normalizedTime - 0.5f) * 2) + halfBarWidth;
			}
			this.gameObject.GetComponent<RawImage>().material.SetFloat("_Position2", position2);
		}
		else 
		{
			var position = 0f;
			// A single bar goes across and back. With width 0.0667, normalizedTime 0.25 gives
			// 0.9333 × 0.5 + 0.0333 = 0.5, and 0.5 reaches 0.9667 where the return starts.
			if (normalizedTime < 0.5f)
			{
				position = (barRange * normalizedTime * 2) + halfBarWidth;
			}
			else 
			{
				position = 1 - ((barRange * (normalizedTime - 0.5f) * 2) + halfBarWidth);
			}

			this.gameObject.GetComponent<RawImage>().material.SetFloat("_Position", position);
		}
    }

	private void SetCircleMaskImageParam(float totalTime, float time)
	{
        var normalizedTime = (totalTime - time) / totalTime;

		// テクスチャ座標
		var cos = Mathf.Cos(2.0f * Mathf.PI * normalizedTime);
		// Y runs at twice the frequency of X, so the point traces a figure-eight: normalizedTime 0
		// gives (1, 0.5) and 0.25 gives (0.5, 0.5).
		var sin = Mathf.Sin(2.0f * Mathf.PI * normalizedTime * 2);
		
		cos = ( cos * 0.5f ) + 0.5f;
		sin = ( sin * 0.5f ) + 0.5f;
		
		this.gameObject.GetComponent<RawImage>().material.SetFloat ("_Point1X", cos);
		this.gameObject.GetComponent<RawImage>().material.SetFloat ("_Point1Y", sin);
		
		// テクスチャ座標
		cos = Mathf.Cos(2.0f * Mathf.PI * (normalizedTime - 0.1f) );
		sin = Mathf.Sin(2.0f * Mathf.PI * (normalizedTime - 0.1f) * 2);
		
		cos = ( cos * 0.5f ) + 0.5f;
		sin = ( sin * 0.5f * 0.5f ) + 0.5f;
		
		this.gameObject.GetComponent<RawImage>().material.SetFloat ("_Point2X", cos);
		this.gameObject.GetComponent<RawImage>().material.SetFloat ("_Point2Y", sin);
	}

	private bool Is2MaskBars() 
	{
		if (this.mType == Type.TwoBarVMask || this.mType == Type.TwoBarHMask)
		{
			return true;
		}
		return false;
	}
}
