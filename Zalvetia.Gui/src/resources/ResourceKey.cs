/*
 * Gathers the lookup keys for the GUI's localized texts, icons, brushes and control templates as
 * string constants whose values equal their own names. Code such as PageUpload passes a key to
 * ResourceHelper.FindResource and casts the result, so the string_ keys it reads are expected to
 * resolve to text. The members are const, so their values are copied into each referencing
 * assembly at compile time, and a changed value takes effect there only after a rebuild.
 */
namespace Zalvetia.Gui.resources;

/// <summary>
/// Shares its name with WPF's System.Windows.ResourceKey, which is why PageUpload imports it under
/// an explicit using alias; any other file importing System.Windows needs the same alias or a
/// qualified name to reach these constants.
/// </summary>
public class ResourceKey
{
    /// <summary>
    /// Each value must match the key under which the resource is registered character for
    /// character, since lookups go by this string and not by the constant's name.
    /// </summary>
    public const string string_msg_exit = "string_msg_exit";
    public const string string_device = "string_device";
    public const string string_angle_setting = "string_angle_setting";
    public const string string_back_setting = "string_back_setting";

    /// <summary>
    /// The four play-mode icon keys pair with the four string_playMode_ keys below: order, random,
    /// single and loop each have one icon key and one text key.
    /// </summary>
    public const string icon_play_order = "icon_play_order";
    public const string icon_play_random = "icon_play_random";
    public const string icon_play_single = "icon_play_single";
    public const string icon_play_loop = "icon_play_loop";
    public const string string_playMode_order = "string_playMode_order";
    public const string string_playMode_loop = "string_playMode_loop";
    public const string string_playMode_random = "string_playMode_random";
    public const string string_playMode_single = "string_playMode_single";
    public const string string_turn_off = "string_turn_off";
    public const string string_turn_on = "string_turn_on";

    public const string string_cold = "string_cold";
    public const string string_warn = "string_warn";
    public const string string_high = "string_high";
    public const string string_normal = "string_normal";

    /// <summary>
    /// string_pageUpload is the value PageUpload posts through NavigationEvent.PostNavigation when
    /// it is constructed; the other page keys sit beside it in the same set.
    /// </summary>
    public const string string_pageCut = "string_pageCut";
    public const string string_pageMatrix = "string_pageMatrix";
    public const string string_pageIndex = "string_pageIndex";
    public const string string_pageUpload = "string_pageUpload";

    public const string string_msg_inputNumber = "string_msg_inputNumber";
    public const string string_msg_MatrixOverMax = "string_msg_MatrixOverMax";
    public const string string_matrix_Tips = "string_matrix_Tips";
    public const string string_matrix_wirelessTips = "string_matrix_wirelessTips";
    public const string string_master = "string_master";
    public const string string_msg_NoWirelessModel = "string_msg_NoWirelessModel";

    public const string string_msg_completeInfo = "string_msg_completeInfo";
    public const string string_msg_delete = "string_msg_delete";
    public const string string_msg_saveSuccess = "string_msg_saveSuccess";
    public const string string_msg_saveFail = "string_msg_saveFail";
    public const string string_msg_noupdate = "string_msg_noupdate";

    /// <summary>
    /// icon_play and icon_pause, like string_visible and string_hide, come as pairs for two
    /// opposite states.
    /// </summary>
    public const string icon_play = "icon_play";
    public const string icon_pause = "icon_pause";
    public const string string_visible = "string_visible";
    public const string string_hide = "string_hide";

    /// <summary>
    /// Unlike the string_ keys, no code shown here casts the lookups for these color_ keys to
    /// string; what they return is decided where the resources are defined.
    /// </summary>
    public const string color_brush_progress_ok = "color_brush_progress_ok";
    public const string color_brush_progress_fail = "color_brush_progress_fail";
    public const string color_brush_white = "color_brush_white";
    public const string color_brush_green = "color_brush_green";
    public const string color_brush_red = "color_brush_red";
    public const string color_text_gray = "color_text_gray";
    public const string color_brush_gray = "color_brush_gray";
    public const string color_brush_black = "color_brush_black";


    /// <summary>
    /// string_transcoding is the text PageUpload shows after the file name while TranscodeCallback
    /// reports Transcoding or InProgress.
    /// </summary>
    public const string string_transcoding = "string_transcoding";
    public const string string_croping = "string_croping";
    public const string string_cropFail = "string_cropFail";
    
    /// <summary>
    /// These two keys break the lowercase prefix pattern; their values still equal their names, so
    /// lookups must use exactly these spellings.
    /// </summary>
    public const string ActiveButtonTemplate = "ActiveButtonTemplate";
    public const string InActiveButtonTemplate = "InActiveButtonTemplate";
    
    public const string color_brush_activeBtn = "color_brush_activeBtn";
    public const string color_brush_inActiveBtn = "color_brush_inActiveBtn";

    /// <summary>
    /// PageUpload caches the Timeout, CancelTips, UploadSuccess, UploadFail, UploadExist and
    /// UploadProgress keys from this group at construction and rereads them on every language
    /// change; string_msg_webException is not among them.
    /// </summary>
    public const string string_msg_webException = "string_msg_webException";
    public const string string_msg_Timeout = "string_msg_Timeout";
    public const string string_msg_CancelTips = "string_msg_CancelTips";
    public const string string_msg_UploadVideo = "string_msg_UploadVideo";
    public const string string_msg_UploadSuccess = "string_msg_UploadSuccess";
    public const string string_msg_UploadFail = "string_msg_UploadFail";
    public const string string_msg_UploadExist = "string_msg_UploadExist";
    public const string string_msg_UploadProgress = "string_msg_UploadProgress";
    public const string string_msg_StopDeviceSetSpeed = "string_msg_StopDeviceSetSpeed";
    public const string string_msg_StopDeviceSetSpeedOften = "string_msg_StopDeviceSetSpeedOften";

    public const string string_msg_selectSyncMode = "string_msg_selectSyncMode";

    public const string string_cropSuccess = "string_cropSuccess";


    public const string string_deleteAll = "string_deleteAll";
    public const string string_renameAll = "string_renameAll";
    /// <summary>
    /// string_transcodeSuccess and string_transcodeFail end the log lines PageUpload writes when
    /// the transcoder reports Success or Fail.
    /// </summary>
    public const string string_transcodeSuccess = "string_transcodeSuccess";
    public const string string_transcodeFail = "string_transcodeFail";

    public const string string_msg_setmatrixName = "string_msg_setmatrixName";
    public const string string_msg_setmatrixMaster = "string_msg_setmatrixMaster";
    public const string string_msg_setmatrixDevice = "string_msg_setmatrixDevice";
    public const string string_msg_setmatrixSyncGroup = "string_msg_setmatrixSyncGroup";

    
    public const string string_pageBox = "string_pageBox";
    public const string string_label_boxMatrix = "string_label_boxMatrix";
    
    /// <summary>
    /// The open-port keys split one failure into a general case and two specific ones, FileNotFound
    /// and AccessDeny, each with its own text.
    /// </summary>
    public const string string_label_openPortFail = "string_label_openPortFail";
    public const string string_label_openPortFail_FileNotFound = "string_label_openPortFail_FileNotFound";
    public const string string_label_openPortFail_AccessDeny = "string_label_openPortFail_AccessDeny";
    public const string string_label_writePortFail = "string_label_writePortFail";
    public const string string_label_readPortFail = "string_label_readPortFail";
    public const string string_label_errorCode = "string_label_errorCode";
    public const string string_label_inputxy = "string_label_inputxy";
    public const string string_label_turnOnDevice = "string_label_turnOnDevice";
    public const string string_label_turnOffDevice = "string_label_turnOffDevice";
    public const string string_label_inputWifiPwd = "string_label_inputWifiPwd";
    public const string string_label_inputWifiPwdTooLong = "string_label_inputWifiPwdTooLong";
    public const string string_label_checkedBox = "string_label_checkedBox";
    public const string string_label_routeOff = "string_label_routeOff";
    public const string string_label_routeOn = "string_label_routeOn";
    public const string string_label_routeFail = "string_label_routeFail";
    
    public const string string_label_boxSetRouteOk = "string_label_boxSetRouteOk";
    public const string string_label_boxSetRouteFail_notConfigBox = "string_label_boxSetRouteFail_notConfigBox";
    public const string string_label_boxSetRouteFail_UnablePass = "string_label_boxSetRouteFail_UnablePass";
    public const string string_label_boxSetRouteFail_ParamError = "string_label_boxSetRouteFail_ParamError";
    public const string string_label_wifiOff = "string_label_wifiOff";
    public const string string_label_wifiOn = "string_label_wifiOn";
    /// <summary>
    /// The numbered suffixes on the BoxInfoError and BoxSetMatrix keys are part of the key text
    /// itself, leading zero included, so _03 and _3 would be different keys.
    /// </summary>
    public const string string_label_BoxInfoNotSetBox = "string_label_BoxInfoNotSetBox";
    public const string string_label_BoxInfoError_03 = "string_label_BoxInfoError_03";
    public const string string_label_BoxInfoError_04 = "string_label_BoxInfoError_04";
    public const string string_label_BoxInfoError_05 = "string_label_BoxInfoError_05";
    public const string string_label_BoxInfoError_06 = "string_label_BoxInfoError_06";
    public const string string_label_BoxInfoError_07 = "string_label_BoxInfoError_07";
    public const string string_label_BoxInfoSetting = "string_label_BoxInfoSetting";
    public const string string_label_BoxSetMatrixOk_00 = "string_label_BoxSetMatrixOk_00";
    public const string string_label_BoxSetMatrixFail_02 = "string_label_BoxSetMatrixFail_02";
    public const string string_label_BoxSetMatrixFail_03 = "string_label_BoxSetMatrixFail_03";
    public const string string_label_BoxSetMatrixFail_04 = "string_label_BoxSetMatrixFail_04";
    public const string string_label_BoxSetMatrixFail_05 = "string_label_BoxSetMatrixFail_05";
    public const string string_label_BoxUnKnowStatus = "string_label_BoxUnKnowStatus";
    public const string string_label_BoxErrorData = "string_label_BoxErrorData";

    /// <summary>
    /// PageUpload logs this text when the device reports DownloadDeviceNotExistOrOffline.
    /// </summary>
    public const string string_msg_UploadFail_DeviceNotExistOrOffline = "string_msg_UploadFail_DeviceNotExistOrOffline";
    public const string string_label_extractFailNoAudio = "string_label_extractFailNoAudio";
    public const string string_label_extractFail = "string_label_extractFail";
    public const string string_label_extractSuccess = "string_label_extractSuccess";
    
    /// <summary>
    /// string_label_deviceOffline also serves PageUpload as the log text for the
    /// DownloadDeviceOffline upload state, apart from the not-exist-or-offline message above.
    /// </summary>
    public const string string_label_FileNotFound = "string_label_FileNotFound";
    public const string string_label_deviceOffline = "string_label_deviceOffline";
    public const string string_label_notSelectMatrix = "string_label_notSelectMatrix";
    
    /// <summary>
    /// Export and import each have a success and a fail key; string_label_import_fail_matrixExists
    /// below is a more specific import failure.
    /// </summary>
    public const string string_label_export_success = "string_label_export_success";
    public const string string_label_export_fail = "string_label_export_fail";
    
    public const string string_label_import_success = "string_label_import_success";
    public const string string_label_import_fail = "string_label_import_fail";
    
    public const string string_label_selectorcreateMatrix = "string_label_selectorcreateMatrix";
    public const string string_label_import_fail_matrixExists = "string_label_import_fail_matrixExists";
}
