/*
 * Event codes that the native callback delivers straight into WebcamEventArgs. Values are
 * implicit, running from OPENED = 0 to CLOSED = 27. Inserting or reordering members changes which
 * number maps to which event.
 */
namespace JalteTor
{
    public enum WebcamEvent
    {
        OPENED,
        CONNECTED,
        DISCONNECTED,
        OPEN_TEXTURE,
        UPDATE_TEXTURE,
        CAMERA_DESCRIBED,
        CAMERA_CONNECTED,
        CAMERA_DISCONNECTED,
        CAMERA_STARTED,
        CAMERA_STOPPED,
        CAMERA_ERROR_CONNECTION,
        CAMERA_ERROR_CONNECTION_PREVENTED,
        CAMERA_ERROR_CONNECTION_UNAVAILABLE,
        CAMERA_ERROR_SET_PRESET_FAILED,
        CAMERA_ERROR_SET_WINDOW_SIZE_FAILED,
        CAMERA_ERROR_EXEC_STREAM_FAILED,
        CAMERA_ERROR_SHUTTER_FAILED,
        CAMERA_ERROR_COM_TIMEOUT,
        CAMERA_ERROR_INVALID_PARAM,
        CAMERA_ERROR_EXIT,
        CAMERA_ERROR_NOT_SUPPORTED,
        CAMERA_ERROR_NOT_DESCRIBED,
        CAMERA_ERROR_REQUIRE_FW_UPDATE,
        CAMERA_ERROR_RECOMMEND_FW_UPDATE,
        CAMERA_ERROR_REQUIRE_CONNECT_MODE,
        CAMERA_ERROR_WINDOWS_20H2_REQUIRED,
        GPU_ERROR_NOT_SUPPORTED,
        CLOSED,
    };
}
