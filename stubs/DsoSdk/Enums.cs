// Stand-in for the oscilloscope SDK's enumerations.
namespace Fenlato.DSO.DotNet.SystemFramework
{
    public enum Mode
    {
        Eye
    }

    public enum SignalCodingEnum
    {
        NRZ,
        PAM4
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
    }

    public enum MeasurementItemUI
    {
        Mask,
        DestructiveMask,
        EYE_POSITIONS,
        Mean,
        ER,
        OMA_Outer,
        TDECQ,
        TDECQ1,
        VrmsElec,
        AC_RMS,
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
        MeasurementItemUI_AddedNoiseRMS,
        MeasurementItemUI_BusLane1,
        MeasurementItemUI_BusSpecificMeasurement,
        MeasurementItemUI_Crossing_Percent,
        MeasurementItemUI_ExtinctionRatio,
        MeasurementItemUI_EyeHitsToAmplitude,
        MeasurementItemUI_EyeOpening,
        MeasurementItemUI_EyeOpeningOuterOpticalModulationAmplitude,
        MeasurementItemUI_EyeOpeningOuterSignalSwing,
        MeasurementItemUI_EyeVertical,
        MeasurementItemUI_EyeWidth,
        MeasurementItemUI_FallTime,
        MeasurementItemUI_FarEndPreCursorISIRatio,
        MeasurementItemUI_GeneralStandardDeviation,
        MeasurementItemUI_Jitter,
        MeasurementItemUI_MinMaxVoltage,
        MeasurementItemUI_Noise,
        MeasurementItemUI_OpenEyeMinimumSpecWidthfromHistogram,
        MeasurementItemUI_OpticalAveragePower,
        MeasurementItemUI_OpticalModulationAmplitude,
        MeasurementItemUI_PAM4_ESMW,
        MeasurementItemUI_PAM4_EyeHeight,
        MeasurementItemUI_PAM4_EyeHorizontalSkews,
        MeasurementItemUI_PAM4_EyeVertical,
        MeasurementItemUI_PAM4_EyeVertical_BER,
        MeasurementItemUI_PAM4_EyeWidth,
        MeasurementItemUI_PAM4_EyeWidth_BER,
        MeasurementItemUI_PAM4_LevelSeparationMismatchRatio,
        MeasurementItemUI_PAM4_SignalToNoiseAndDistortionRatio,
        MeasurementItemUI_PAM4_TopandBaseOneVoltage,
        MeasurementItemUI_PatternFallTime,
        MeasurementItemUI_PatternMeasurementsVMA,
        MeasurementItemUI_PatternMeasurements_RJ,
        MeasurementItemUI_PatternMeasurements_StandardDeviation,
        MeasurementItemUI_PatternRiseTime,
        MeasurementItemUI_PeakToPeak_Amplitude,
        MeasurementItemUI_PostE_Height,
        MeasurementItemUI_PostE_Width,
        MeasurementItemUI_PreE_Height,
        MeasurementItemUI_PreE_Width,
        MeasurementItemUI_RiseTime,
        MeasurementItemUI_S21_3DbPoint,
        MeasurementItemUI_S21_LossAtNyquist,
        MeasurementItemUI_SignalSwing,
        MeasurementItemUI_TDECQ,
        MeasurementItemUI_TopBaseVoltageAverage,
        MeasurementItemUI_TopandBaseOneVoltageMeasurement,
        MeasurementItemUI_TransmitterDispersiveEyeClosure,
        MeasurementItemUI_VerticalEyeClosure,
        MeasurementItemUI_VerticalEyeOpening
    }
}
