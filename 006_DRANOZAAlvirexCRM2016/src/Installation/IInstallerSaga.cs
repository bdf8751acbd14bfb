/*
 * Installer sagas built on ISagaAction. Execute, Verify and RollBack each come in two overloads:
 * one takes a ready InstallationOptions and the other takes a callback that configures one.
 * Configure returns an IInstallerSaga, so calls can be chained. Operation ties a saga to a
 * KnownOperations value.
 */
using DRANOZA.Alvirex.Saga;
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public delegate void StepChange(object sender, StepChangeEventArgs args);



    public interface IInstallerSaga : ISagaAction
    {
        IInstallerSaga Configure(Action<InstallationOptions> configure);
        bool Execute(InstallationOptions options);
        bool Execute(Action<InstallationOptions> configure);
        bool Verify(InstallationOptions options);
        bool Verify(Action<InstallationOptions> options);
        bool RollBack(InstallationOptions options);
        bool RollBack(Action<InstallationOptions> options);   
        string DisplayName { get; }
        string Description { get; }
        KnownOperations Operation { get; }
        int Priority { get; }
    }
}
