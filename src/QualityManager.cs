using System;

using UnityEngine;

/// <summary>
/// The quality manager class that stores two lists one for low and the other for high quality setting.
/// The classified devices are checked based on the best identifier to set the quality setting of it.
///
/// </summary>
public static class QualityManager
{
    /// <summary>
    /// The real width and height of the screen
    /// </summary>
    private static int realHeightInPixels;

    private static int realWidthInPixels;

    /// <summary>
    /// For low quality setting we reduce screen size to low quality
    /// </summary>
    private static int heightInPixels;

    private static int widthInPixels;

    /// <summary>
    /// Checking the real size of the parameter
    /// </summary>
    private static bool isScreenRealResolutionChecked;

    /// <summary>
    /// The planet effects object turned off by a lower quality level, if any.
    /// </summary>
    private static GameObject disabledPlanetFx;

    /// <summary>
    /// Default Screen Scaling Factor, for low quality mode we will will half it to increase efficiency
    /// </summary>
    private const int SCREEN_MULTIPLIER = 2;

    /// <summary>
    /// The current selected quality.
    /// </summary>
    private static int selectedQuality = QualityManager.HIGH_QUALITY;

    /// <summary>
    /// The low quality.
    /// </summary>
    public const int LOW_QUALITY = 0;

    /// <summary>
    /// The mid quality.
    /// </summary>
    public const int MED_QUALITY = 1;

    /// <summary>
    /// The high quality.
    /// </summary>
    public const int HIGH_QUALITY = 2;

    /// <summary>
    /// Get real screen height based on two different screens.
    /// </summary>
    /// <returns>The screen height.</returns>
    public static int GetScreenHeight()
    {
        // Halved only in low quality on screens wider than 1440. For example, 2560x1440 reports
        // 1280x720. Both values are 0 until CalculateQualitySettings has run.
        if( selectedQuality == LOW_QUALITY && realWidthInPixels > 1440 )
        {
            return realHeightInPixels / SCREEN_MULTIPLIER;
        }

        return realHeightInPixels;
    }

    /// <summary>
    /// Get real screen width based on two different screens.
    /// </summary>
    /// <returns>The screen Width.</returns>
    public static int GetScreenWidth()
    {
        if( selectedQuality == LOW_QUALITY && realWidthInPixels > 1440 )
        {
            return realWidthInPixels / SCREEN_MULTIPLIER;
        }

        return realWidthInPixels;
    }

    /// <summary>
    /// Calculate the quality settings based on the device platform.
    /// </summary>
    public static void CalculateQualitySettings()
    {
        if( !isScreenRealResolutionChecked )
        {
            CheckDataAboutRealScreenSize();
        }

        CalculateQualityLevelAdroid();
        // systemMemorySize is in megabytes, so merging needs at least 1600 MB.
        MeshCombine.MergingEnabled = SystemInfo.systemMemorySize >= 1600; // 1.6 GB
    }

    /// <summary>
    /// Calculate the quality levels for android devices based on the op system and graphics device.
    /// </summary>
    private static void CalculateQualityLevelAdroid()
    {
        // Lower-cased, so the name checks below are case-insensitive.
        var deviceInfo = SystemInfo.graphicsDeviceName.ToLower();

        if( deviceInfo.Contains( "adreno" ) )
        {
            var adandroGpuNumbersPart = string.Empty;

            // Every digit in the name is joined in order, not only the model number. A name with
            // no digits makes int.Parse throw.
            for( var i = 0; i < deviceInfo.Length; i++ )
            {
                if( Char.IsDigit( deviceInfo[i] ) )
                {
                    adandroGpuNumbersPart += deviceInfo[i].ToString();
                }
            }

            var gpuNumber = int.Parse( adandroGpuNumbersPart );

            // Numbers up to 320, plus 405, are low. Then 330, 406 to 417 and 505 to 510 are
            // medium. Everything else is high, so 530 gives high.
            if( gpuNumber <= 320 || gpuNumber == 405 )
            {
                selectedQuality = LOW_QUALITY;
            } else
            {
                if( gpuNumber == 330 || ( gpuNumber > 405 && gpuNumber < 418 ) ||
                    ( gpuNumber >= 505 && gpuNumber <= 510 ) )
                {
                    selectedQuality = MED_QUALITY;
                } else
                {
                    selectedQuality = HIGH_QUALITY;
                }
            }
        } else if( deviceInfo.Contains( "mali" ) )
        {
            var maliGpuNumbersPart = string.Empty;
            var hasG = false;

            for( var i = 0; i < deviceInfo.Length; i++ )
            {
                if( Char.IsDigit( deviceInfo[i] ) )
                {
                    maliGpuNumbersPart += deviceInfo[i].ToString();
                }
                else if( deviceInfo[i] == 'g' )
                {
                    // Any 'g' in the name selects the second numbering scheme.
                    hasG = true;
                }
            }

            var gpuNumber = int.Parse( maliGpuNumbersPart );

            if( hasG )
            {
                // In this scheme 52 gives medium and 76 gives high. Without a 'g', 760 and 830 or
                // above are high, 622 to 720 medium, the rest low.
                if( gpuNumber > 70 )
                {
                    selectedQuality = HIGH_QUALITY;
                } else
                {
                    if( gpuNumber > 50 )
                    {
                        selectedQuality = MED_QUALITY;
                    } else
                    {
                        selectedQuality = LOW_QUALITY;
                    }
                }
            } else
            {
                if( gpuNumber == 760 || gpuNumber >= 830 )
                {
                    selectedQuality = HIGH_QUALITY;
                } else
                {
                    if( gpuNumber >= 622 && gpuNumber <= 720 )
                    {
                        selectedQuality = MED_QUALITY;
                    } else
                    {
                        selectedQuality = LOW_QUALITY;
                    }
                }
            }
        } else if( deviceInfo.Contains( "nvidia" ) )
        {
            if( deviceInfo.Contains( "tegra" ) )
            {
                selectedQuality = HIGH_QUALITY;
            }
            else
            {
                selectedQuality = MED_QUALITY;
            }
        } else if( deviceInfo.Contains( "povervr" ) )
        {
            var powervrGpuNumbersPart = string.Empty;

            for( var i = 0; i < deviceInfo.Length; i++ )
            {
                if( Char.IsDigit( deviceInfo[i] ) )
                {
                    powervrGpuNumbersPart += deviceInfo[i].ToString();
                }
            }

            var gpuNumber = int.Parse( powervrGpuNumbersPart );
        } else
        {
            // Unrecognised GPU names fall back to low quality.
            selectedQuality = LOW_QUALITY;
        }
    } // End of CalculateQualityLevelAdroid

    /// <summary>
    /// Manually set the quality setting of the device
    /// </summary>
    /// <param name="qualitySetting"></param>
    public static void SetQualitySettings( int qualitySetting )
    {
        // Unknown values apply the medium settings, but the raw value is still passed to Unity as
        // the quality level index.
        switch( qualitySetting )
        {
            case LOW_QUALITY:
                SetLowQuality();
                break;
            case MED_QUALITY:
                SetMidQuality();
                break;
            case HIGH_QUALITY:
                SetHighQuality();
                break;
            default:
                SetMidQuality();
                break;
        }

        QualitySettings.SetQualityLevel( qualitySetting );
    } // End of SetQualitySettings(int) : void

    public static int GetSelectedQuality()
    {
        return selectedQuality;
    }

    public static int GetDeviceSystemEstimatedQuality()
    {
        var systemVersion = SystemInfo.operatingSystem;
        // Reads the two characters after the first '-' of the OS string. Without a '-', IndexOf
        // gives -1 and the first two characters are parsed instead.
        var versionNumber = int.Parse( systemVersion.Substring( systemVersion.IndexOf( "-" ) + 1, 2 ) );

        // 23 or below is low, 24 to 27 medium, 28 or above high.
        if( versionNumber <= 23 )
        {
            return LOW_QUALITY;
        } else if( versionNumber <= 27 )
        {
            return MED_QUALITY;
        }

        return HIGH_QUALITY;
    }

    public static int GetQualitySettings()
    {
        // The lower of the GPU-based and OS-based estimates wins.
        return Mathf.Min( GetSelectedQuality(), GetDeviceSystemEstimatedQuality() );
    }

    /// <summary>
    /// Check data about real screen resolution and set the screen size to the values.
    /// </summary>
    private static void CheckDataAboutRealScreenSize()
    {
        realHeightInPixels = Screen.height;
        realWidthInPixels = Screen.width;

        heightInPixels = Screen.height;
        widthInPixels = Screen.width;

        isScreenRealResolutionChecked = true;
    } // End of CheckDataAboutRealScreenSize() : void

    /// <summary>
    /// Set Low Quality parameter
    /// </summary>
    private static void SetLowQuality()
    {
        Application.targetFrameRate = 30;
        TurnOffSpecialEffectsOnPlanet();
        SetLowResolution();
        DisableFancyShaders();
    } // End of SetLowQuality() : void

    /// <summary>
    /// Set Mid Quality parameter
    /// </summary>
    private static void SetMidQuality()
    {
        Application.targetFrameRate = 45;
        TurnOffSpecialEffectsOnPlanet();
    }

    /// <summary>
    /// Set the value for high quality settings
    /// </summary>
    private static void SetHighQuality()
    {
        // Restores the frame rate, the recorded resolution, the shader keywords and the planet
        // effects turned off by lower levels.
        Application.targetFrameRate = 60;
        if( isScreenRealResolutionChecked &&
            ( Screen.width != realWidthInPixels || Screen.height != realHeightInPixels ) )
        {
            Screen.SetResolution( realWidthInPixels, realHeightInPixels, true );
        }
        Shader.DisableKeyword( "FANCY_OFF" );
        Shader.EnableKeyword( "FANCY_ON" );
        if( disabledPlanetFx != null )
        {
            disabledPlanetFx.SetActive( true );
            disabledPlanetFx = null;
        }
    } // End of SetHighQuality() : void

    /// <summary>
    /// Turn off fancy shaders and in some scene scripts check to change the material quality in scripts.
    /// </summary>
    private static void DisableFancyShaders()
    {
        Shader.DisableKeyword( "FANCY_ON" );
        Shader.EnableKeyword( "FANCY_OFF" );
    }

    /// <summary>
    /// Turn off planet specific effect manually.
    /// </summary>
    private static void TurnOffSpecialEffectsOnPlanet()
    {
        // FindGameObjectWithTag returns only one active object, and the tag must be defined in the
        // project.
        GameObject planetFx = GameObject.FindGameObjectWithTag( "Planet_FX" );
        if( planetFx != null )
        {
            disabledPlanetFx = planetFx;
            planetFx.SetActive( false );
        }
    } // End of TurnOffSpecialEffectsOnPlanet() : void

    /// <summary>
    /// Set the screen resolutions to a smaller value than the actual one for low quality setting.
    /// </summary>
    public static void SetLowResolution( bool fromConsoleCommand = false )
    {
        heightInPixels = Screen.height;
        widthInPixels = Screen.width;

        // Halves only screens wider than 1440, and only while still at the recorded size, so
        // repeated calls do not halve twice. A console call skips the size check. For example,
        // 2160 wide becomes 1080.
        if( Screen.width > 1440 )
        {
            if( ( realWidthInPixels == widthInPixels &&
                realHeightInPixels == heightInPixels ) || fromConsoleCommand )
            {
                Screen.SetResolution( widthInPixels / SCREEN_MULTIPLIER, heightInPixels / SCREEN_MULTIPLIER, true );
            }
        }
    } // End of SetLowResolution() : void
}
