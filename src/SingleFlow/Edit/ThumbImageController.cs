/*
 * Produces a still image of a material for an editing background, writes it to the entity's output
 * path and returns a summary string of position, preview path and outcome. Pictures are copied
 * from their preview or source file. Other media have a frame extracted, either by the FFmpeg
 * service in FrameToImage or by a command to the render port in GetBackgroundImage. Services are
 * resolved from the WPF application when the controller is constructed.
 */
using System;
using System.IO;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Communication.ITF;
using SelneTro.Models;
using Newtonsoft.Json;
using System.Windows;
using SelneTro.Models.JsonModels;
using SelneTro.Bridge.Models;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Edit
{
    internal class ThumbImageController
    {
        private ILog _Logger;
        private IPCContainer _IPCContainer;
        private IFFmpeg _ffmpeg;

        public ThumbImageController()
        {
            // Resolved once from Application.Current, so the controller must be created after the
            // application's services are registered.
            _Logger = Application.Current.GetService<ILog>();
            _IPCContainer = Application.Current.GetService<IPCContainer>();
            _ffmpeg = Application.Current.GetService<IFFmpeg>();
        }

        internal string FrameToImage(EditBackgroundEntity entity)
        {
            MaterialModel material = entity.MaterialModel;
            bool success = false;
            // The preview file is preferred and the source file is the fallback. If neither
            // exists, nothing is copied and success stays false.
            if (material.Category == MediaType.Pictures)
            {
                if (File.Exists(material.PreviewPath))
                {
                    File.Copy(material.PreviewPath, entity.ImageOutPath, true);
                    success = true;
                }
                else if (File.Exists(material.SourceFileAddress))
                {
                    File.Copy(material.SourceFileAddress, entity.ImageOutPath, true);
                    success = true;
                }
            }
            else if (material.IsNotFound)
            {
                // For a missing material the preview is copied without an existence check, so a
                // missing preview makes File.Copy throw, and this method does not catch it.
                File.Copy(material.PreviewPath, entity.ImageOutPath, true);
                success = true;
            }
            else
            {
                // Extracts the frame at entity.Position, sized to the entity's Width and Height;
                // its result becomes success.
                success = _ffmpeg.FrameToImage(entity.MaterialModel?.PreviewPath, entity.Position, entity.ImageOutPath, entity.Width, entity.Height);
            }
            // The summary is returned in every branch, including when success is false.
            return string.Format("Position:{0} FileName:{1} return:{2}", entity.Position, entity.MaterialModel?.PreviewPath, success);
        }

        internal string GetBackgroundImage(EditBackgroundEntity entity)
        {
            try
            {
                MaterialModel material = entity.MaterialModel;
                bool success = false;
                if (material.Category == MediaType.Pictures)
                {
                    if (File.Exists(material.PreviewPath))
                    {
                        File.Copy(material.PreviewPath, entity.ImageOutPath, true);
                        success = true;
                    }
                    else if (File.Exists(material.SourceFileAddress))
                    {
                        File.Copy(material.SourceFileAddress, entity.ImageOutPath, true);
                        success = true;
                    }
                }
                else
                {
                    // Width and height are sent as strings, and the profile is a fixed value.
                    SnapPicContent snapPicContent = new SnapPicContent
                    {
                        FileName = entity.MaterialModel?.PreviewPath,
                        OutFile = entity.ImageOutPath,
                        Position = entity.Position,
                        Profile = "hdv_720_25p",
                        Width = string.Format("{0}", entity.Width),
                        Height = string.Format("{0}", entity.Height),
                    };
                    // A missing input file returns an empty string rather than the summary, unlike
                    // a picture with no file, which yields a summary ending in False.
                    if (!File.Exists(snapPicContent.FileName))
                    {
                        _Logger.Log(LogType.DBG, $@"Get Background Image Fail. File not exists. FileName:{entity.MaterialModel?.PreviewPath}");
                        return string.Empty;
                    }

                    _Logger.Log(LogType.DBG, $@"Get Background Image Position:{entity.Position} FileName:{entity.MaterialModel?.PreviewPath}");
                    var command = _IPCContainer.BuildCommand(MovieCommand.CM_EFFECTS_GET_BACKGROUND_BY_FRAME, snapPicContent, true);
                    // Sends to the render port with a 60000 ms (one minute) timeout; the reply,
                    // converted by ToBoolean, becomes success.
                    success = _IPCContainer.Send(EPort.CutOfRender, command, 60000).ToBoolean();
                }
                return string.Format("Position:{0} FileName:{1} return:{2}", entity.Position, entity.MaterialModel?.PreviewPath, success);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and turned into an empty string, so
                // callers get an empty string for both a missing file and an error.
                _Logger.Log(LogType.WRN, ex.StackTrace, ex);
                return string.Empty;
            }
        }
    }
}
