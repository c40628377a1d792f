namespace JalteTor.Device
{
    /// <summary>
    /// The numbers are Direct3D's own feature levels, as the native adapter list reports them.
    /// </summary>
    public enum D3dFeatureLevel
    {
        INVALID = -1,
        FEATURE_LEVEL_9_1 = 0x9100,
        FEATURE_LEVEL_9_2 = 0x9200,
        FEATURE_LEVEL_9_3 = 0x9300,
        FEATURE_LEVEL_10_0 = 0xa000,
        FEATURE_LEVEL_10_1 = 0xa100,
        FEATURE_LEVEL_11_0 = 0xb000,
        FEATURE_LEVEL_11_1 = 0xb100,
        FEATURE_LEVEL_12_0 = 0xc000,
        FEATURE_LEVEL_12_1 = 0xc100,
        FEATURE_LEVEL_12_2 = 0xc200,
    }
}
