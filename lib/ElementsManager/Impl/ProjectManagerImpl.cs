using System;
using System.Collections.Generic;
using SelneTro.AdvertService;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.Communication.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;

namespace SelneTro.ElementsManager.Impl
{
    public class ProjectManagerImpl : IProjectManager
    {
        private readonly ILog _log;
        private readonly IUserOperateData _userOperate;
        private readonly FileOprationImpl _fileOpration;
        private readonly ThumbManager _thumbManager;
        private readonly IPCContainer _container;
        private readonly VideoTemplateService _videoTemplate;
        private readonly RotateFlipStateManager _rotateFlip;

        public ProjectManagerImpl(ILog log, IUserOperateData userOperate, FileOprationImpl fileOpration, ThumbManager thumbManager,
            IPCContainer container, VideoTemplateService videoTemplate, RotateFlipStateManager rotateFlip)
        {
            _log = log;
            _userOperate = userOperate;
            _fileOpration = fileOpration;
            _thumbManager = thumbManager;
            _container = container;
            _videoTemplate = videoTemplate;
            _rotateFlip = rotateFlip;
        }

        public ProjectManagementModel CurrentProject => throw new NotImplementedException();
        public bool Changed { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Saved => throw new NotImplementedException();

        public bool CreateProject(ProjectManagementModel project) => throw new NotImplementedException();
        public ProjectManagementModel OpenProject(string projectPath, Action<ProjectManagementModel> notifyLostOnlineResources) => throw new NotImplementedException();
        public void ResetProject(ProjectManagementModel project, bool isAutoSave) => throw new NotImplementedException();
        public List<MaterialModel> FindLostOnlineResources(ProjectManagementModel project) => throw new NotImplementedException();
        public void DeleteLostOnlineMaterial(ProjectManagementModel project) => throw new NotImplementedException();
        public void DeleteProjectFiles(ProjectManagementModel project) => throw new NotImplementedException();
        public void AutoSaveProject(EPort port) => throw new NotImplementedException();
        public bool SaveProject(string savePath, EPort port) => throw new NotImplementedException();
        public string SaveBackUp(string savePath) => throw new NotImplementedException();
        public void SaveRecoverBackUp(bool success, string savePath, string backUpPath) => throw new NotImplementedException();
    }
}
