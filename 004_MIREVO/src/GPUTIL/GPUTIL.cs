namespace GPUTIL
{
    /// <summary>
    ///  State of the element
    /// </summary>
    public enum EPageState
    {
        /// <summary>
        /// The order is the reverse of EElementState: enabled is 0 here but 1 there, so casting
        /// between the two by value swaps their meaning.
        /// </summary>
        eGPEnabledPage,
        eGPRemovedPage
    };

    /// <summary>
    /// The page appearance status
    /// </summary>
    public enum EPageAppearance
    {
        eGPOriginal,
        eGPGrayScale
    };

    public enum EElementState
    {
        eGPRemovedElement,
        eGPEnabledElement
    };

    public enum EElementType
    {
        eText,
        eImage,
        eGraphics
    };

    // Element appearance status
    public enum EElementAppearance 
    {
        /// <summary>
        /// Same names and values as EPageAppearance, yet a separate type, so converting needs an
        /// explicit cast.
        /// </summary>
        eGPOriginal,
        eGPGrayScale
    };

    /// <summary>
    /// Element status on request
    /// </summary>
    public enum EElementRequestType
    {
        eFilterCriteria,
        eUserRequest
    };
}
