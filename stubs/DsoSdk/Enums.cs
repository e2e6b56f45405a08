// Stand-in for the oscilloscope SDK's enumerations.
namespace Fenlato.DSO.DotNet.SystemFramework
{
    public enum Mode
    {
        Eye
    }

    public enum SignalCodingEnum
    {
        NRZ = 1,
        PAM4 = 2
    }

    public enum PATTERN
    {
        Pattern127 = 127,
        Pattern254 = 254,
        Pattern255 = 255,
        Pattern511 = 511,
        Pattern1022 = 1022,
        Pattern1023 = 1023,
        Pattern2047 = 2047,
        Pattern4094 = 4094,
        Pattern4095 = 4095,
        Pattern8191 = 8191,
        Pattern16382 = 16382,
        Pattern16383 = 16383,
        Pattern32767 = 32767,
        Pattern65534 = 65534,
        Pattern65535 = 65535
    }

    public enum OToEWavelength
    {
        MULTI_MODE_850nm = 850,
        SINGLE_MODE_1310nm = 1310
    }

    public enum OToEType
    {
        Unknown,
        None,
        Calibration,
        SM25,
        MM25,
        Broadband25,
        Broadband38,
        Broadband42
    }

    public enum Gain_Level_Enum
    {
        G0,
        G1,
        G2
    }

    public enum FeatureSupportType
    {
        Occult,
        Present,
        Supported,
        MANDATORY,
        ProbeRequest
    }

    public enum Filter
    {
        BesselThomson,
        CTLE,
        DFE,
        FFE,
        IRC32M,
        SIRC,
        MovingAverage,
        DeEmbedding
    }

    public enum CtleType
    {
        Peaking,
        DualPole,
        Manual73GBd,
        Custom
    }

    public enum MeasurementItemType
    {
        TransitionTime,
        LevelDifference
    }

    public enum MeasurementItemUI
    {
        EYE_POSITIONS,
        IEEE_3DB_POINT_AVG,
        IEEE_LOSS_AT_NYQUIST_FREQ_AVG,
        OFF_SIGNAL_DJ_RJ,
        OFF_SIGNAL_NOISE,
        OPEN_EYE_AMPLITUDE,
        VerticalEyeOpening,
        UIAOP,
        UICrossingpct,
        UIER,
        UIESMW,
        UIEyeAmplitudeZeroBER,
        UIEyeAmplitudeZeroBER2,
        UIEyeHeight,
        UIEyeHeightBER,
        UIEyeMask,
        UIEyeSkews,
        UIEyeWidth,
        UIEyeWidthBER,
        UIEyeWidthV,
        UIFallTime,
        UIISI,
        UIJitter,
        UIMinMax,
        UINoise,
        UIOMA,
        UIOneZero,
        UIOneZero2,
        UIOuterOMA,
        UIOuterVMA,
        UIPattern_Jitter,
        UIPattern_Post_Emphasis_Height,
        UIPattern_Post_Emphasis_Width,
        UIPattern_Pre_Emphasis_Height,
        UIPattern_Pre_Emphasis_Width,
        UIPattern_TFall,
        UIPattern_TRise,
        UIPattern_VMA,
        UIPattern_VRMS,
        UIPattern_transition_time,
        UIPtoP,
        UIRLM,
        UIRiseTime,
        UISNDR,
        UISNR,
        UITDEC,
        UITDECQ,
        UITopBase,
        UIVEC,
        UIVEO,
        UIVMA,
        UIVrms,
        Mask = UIEyeMask,
        DestructiveMask = UIEyeMask,
        Mean = UIAOP,
        ER = UIER,
        OMA_Outer = UIOuterOMA,
        TDECQ = UITDEC,
        TDECQ1 = UIOMA,
        VrmsElec = UIVMA,
        AC_RMS = UIOuterVMA,
        MeasurementItemUI_AddedNoiseRMS = UISNR,
        MeasurementItemUI_BusLane1 = OFF_SIGNAL_NOISE,
        MeasurementItemUI_BusSpecificMeasurement = OFF_SIGNAL_DJ_RJ,
        MeasurementItemUI_Crossing_Percent = UICrossingpct,
        MeasurementItemUI_ExtinctionRatio = UIER,
        MeasurementItemUI_EyeHitsToAmplitude = UIEyeMask,
        MeasurementItemUI_EyeOpening = UIEyeAmplitudeZeroBER,
        MeasurementItemUI_EyeOpeningOuterOpticalModulationAmplitude = UIOuterOMA,
        MeasurementItemUI_EyeOpeningOuterSignalSwing = UIOuterVMA,
        MeasurementItemUI_EyeVertical = UIEyeHeight,
        MeasurementItemUI_EyeWidth = UIEyeWidth,
        MeasurementItemUI_FallTime = UIFallTime,
        MeasurementItemUI_FarEndPreCursorISIRatio = UIISI,
        MeasurementItemUI_GeneralStandardDeviation = UIVrms,
        MeasurementItemUI_Jitter = UIJitter,
        MeasurementItemUI_MinMaxVoltage = UIMinMax,
        MeasurementItemUI_Noise = UINoise,
        MeasurementItemUI_OpenEyeMinimumSpecWidthfromHistogram = OPEN_EYE_AMPLITUDE,
        MeasurementItemUI_OpticalAveragePower = UIAOP,
        MeasurementItemUI_OpticalModulationAmplitude = UIOMA,
        MeasurementItemUI_PAM4_ESMW = UIESMW,
        MeasurementItemUI_PAM4_EyeHeight = UIEyeAmplitudeZeroBER2,
        MeasurementItemUI_PAM4_EyeHorizontalSkews = UIEyeSkews,
        MeasurementItemUI_PAM4_EyeVertical = VerticalEyeOpening,
        MeasurementItemUI_PAM4_EyeVertical_BER = UIEyeHeightBER,
        MeasurementItemUI_PAM4_EyeWidth = UIEyeWidthV,
        MeasurementItemUI_PAM4_EyeWidth_BER = UIEyeWidthBER,
        MeasurementItemUI_PAM4_LevelSeparationMismatchRatio = UIRLM,
        MeasurementItemUI_PAM4_SignalToNoiseAndDistortionRatio = UISNDR,
        MeasurementItemUI_PAM4_TopandBaseOneVoltage = UIOneZero2,
        MeasurementItemUI_PatternFallTime = UIPattern_TFall,
        MeasurementItemUI_PatternMeasurementsVMA = UIPattern_VMA,
        MeasurementItemUI_PatternMeasurements_RJ = UIPattern_Jitter,
        MeasurementItemUI_PatternMeasurements_StandardDeviation = UIPattern_VRMS,
        MeasurementItemUI_PatternRiseTime = UIPattern_TRise,
        MeasurementItemUI_PeakToPeak_Amplitude = UIPtoP,
        MeasurementItemUI_PostE_Height = UIPattern_Post_Emphasis_Height,
        MeasurementItemUI_PostE_Width = UIPattern_Post_Emphasis_Width,
        MeasurementItemUI_PreE_Height = UIPattern_Pre_Emphasis_Height,
        MeasurementItemUI_PreE_Width = UIPattern_Pre_Emphasis_Width,
        MeasurementItemUI_RiseTime = UIRiseTime,
        MeasurementItemUI_S21_3DbPoint = IEEE_3DB_POINT_AVG,
        MeasurementItemUI_S21_LossAtNyquist = IEEE_LOSS_AT_NYQUIST_FREQ_AVG,
        MeasurementItemUI_SignalSwing = UIVMA,
        MeasurementItemUI_TDECQ = UITDECQ,
        MeasurementItemUI_TopBaseVoltageAverage = UITopBase,
        MeasurementItemUI_TopandBaseOneVoltageMeasurement = UIOneZero,
        MeasurementItemUI_TransmitterDispersiveEyeClosure = UITDEC,
        MeasurementItemUI_VerticalEyeClosure = UIVEC,
        MeasurementItemUI_VerticalEyeOpening = UIVEO
    }
}
