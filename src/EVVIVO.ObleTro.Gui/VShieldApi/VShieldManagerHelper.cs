using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EVVIVO.ObleTro.Gui.VShieldApi
{
    /// <summary>
    /// Helper class that provides API on top of low-level API provided by VShieldManagerClient.
    /// </summary>
    public class VShieldManagerHelper
    {
        #region Errors container class

        /// <summary>
        /// Container class used in <see cref="VShieldManagerHelper.RemoveSolution"/> method to return errors first-class
        /// </summary>
        public class Error
        {
            /// <summary>
            /// Type of action that has been done wrong.
            /// </summary>
            public Actions Action;
            /// <summary>
            /// SVM machine object id.
            /// </summary>
            public string MoId;
            /// <summary>
            /// Exception that describes the error.
            /// </summary>
            public Exception Exception;

            /// <summary>
            /// Values follow the order in which RemoveSolution performs its steps.
            /// </summary>
            public enum Actions
            {
                SvmDeactivation,
                SolutionLocationDeregistration,
                SolutionDeregistration,
                VendorDeregistration
            }
        }

        #endregion Errors container class

        /// <summary>
        /// Gets the VShieldManager client instance.
        /// </summary>
        /// <value>The client.</value>
        public VShieldManagerClient Client { get; private set; }

        /// <summary>
        /// Gets information about Vendor registered in VShieldManager server.
        /// </summary>
        /// <value>The vendor information.</value>
        public VendorInfo Vendor
        {
            // Pass-through to Client, which the constructor either sets or throws.
            get { return Client.Vendor; }
            set { Client.Vendor = value; }
        }

        /// <summary>
        /// Gets information about Solution registered in VShieldManager server.
        /// </summary>
        /// <value>The solution information.</value>
        public SolutionInfo Solution
        {
            get { return Client.Solution; }
            set { Client.Solution = value; }
        }


        /// <summary>
        /// Gets a value indicating whether Vendor and Solution are both registered by the helper in VShieldManager server.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the helper both registered Vendor and Solution in VShieldManager, otherwise, <c>false</c>.
        /// </value>
        public bool IsVendorAndSolutionRegistered { get; private set; }

        /// <summary>
        /// Serialises RegisterVendorAndSolution only. No other member takes this lock.
        /// </summary>
        private readonly object _lockObject = new object();

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All necessary exceptions will be rethrew.")]
        public VShieldManagerHelper(Uri address, string login, string password)
        {
            try
            {
                // For https without an explicit port, Uri.Port gives the scheme default 443.
                Client = new VShieldManagerClient(address.Host, (UInt16)address.Port, login, password);
            }
            catch (VShieldRestException ex)
            {
                // A 404 becomes ServiceNotFoundException wrapping the REST exception's inner
                // exception, not the REST exception itself.
                if (ex.Response.resultCode == (int)EndpointResult.Code.NotFound) // Not found
                {
                    throw new ServiceNotFoundException(ex.InnerException);
                }

                // Every other failure is rethrown as a wrapper exception, so the constructor never
                // returns with Client null.
                ConvertAndThrowException(ex);
            }
            catch (Exception ex)
            {
                ConvertAndThrowException(ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The helper method that converts exception must handle all possible exceptions.")]
        public bool CheckWriteAccess()
        {
            // Probes write access by registering and removing a dummy vendor. Any exception yields
            // false, so this method never throws.
            try
            {
                string fakeVendorName = "DaldarioAccessLevelTest";
                int tries = 0;
                RestResponse result;
                do
                {
                    result = Client.DoRegisterVendor(
                        fakeVendorName, fakeVendorName, "Just for access level test");

                    if (EndpointResult.IsOk(result.resultCode))
                    {
                        // Unregister fake vendor.
                        Client.DoUnregisterVendor(fakeVendorName);

                        return true;
                    }

                    if (result.resultCode == (int)EndpointResult.Code.Forbidden)
                    {
                        // User don't have a permission.
                        return false;
                    }

                    // 601 means the dummy vendor is left over. It is removed and registration is
                    // retried once, at tries 0 and 1. Two 601 replies in a row return false.
                    if (result.resultCode != (int)EndpointResult.Code.VendorIsAlreadyRegistered) // Vendor is already registered
                    {
                        // We have reached unexpected code: throw exception.
                        throw new VShieldRestException(result);
                    }

                    // We can finish here with vendor registered. Unregister and repeat.
                    Client.DoUnregisterVendor(fakeVendorName);
                }
                while (++tries < 2);

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Registers Vendor and Solution in VShieldManager server.
        /// </summary>
        /// <param name="ignoreLocationConflicts">if set to <c>true</c> would not fail registration in VShieldManager with registration conflict message (if such conflict was detected) else would do. Defaults to <c>false</c>.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The helper method that converts exception must handle all possible exceptions.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "exception cannot be null")]
        public void RegisterVendorAndSolution(bool ignoreLocationConflicts = false)
        {
            // Each part is registered only when missing, so a repeat call after a partial failure
            // resumes where it stopped. The flag is set only after all three parts succeed.
            try
            {
                lock (_lockObject)
                {
                    if (IsVendorAndSolutionRegistered)
                    {
                        return;
                    }

                    if (!Client.IsVendorRegistered())
                    {
                        Client.RegisterVendor();
                    }

                    if (!Client.IsSolutionRegistered())
                    {
                        Client.RegisterSolution();
                    }

                    // The location is re-registered whenever the stored one differs from
                    // Client.Solution.Location.
                    if (!Client.GetRegisteredSolutionLocation().Equals(Client.Solution.Location))
                    {
                        Client.RegisterSolutionLocation();
                    }

                    IsVendorAndSolutionRegistered = true;
                }
            }
            catch (VShieldRestException ex)
            {
                // A 617 with ignoreLocationConflicts returns quietly but leaves
                // IsVendorAndSolutionRegistered false, so a later RegisterSvm throws
                // InvalidOperationException.
                if (ignoreLocationConflicts && ex.Response.resultCode == (int)EndpointResult.Code.IpAndPortAlreadyInUse) // Location conflict
                {
                    return; // Apparently vShield is already registered. For now we are able to ignore it.
                }

                ConvertAndThrowException(ex);
            }
            catch (Exception ex)
            {
                ConvertAndThrowException(ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The helper method that converts exception must handle all possible exceptions.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "exception cannot be null")]
        public void RegisterSvm(string svmMoid)
        {
            // Precondition: RegisterVendorAndSolution must have completed fully on this instance.
            if (!IsVendorAndSolutionRegistered)
            {
                throw new InvalidOperationException("The method RegisterVendorAndSolution() must be called first.");
            }

            try
            {
                Client.ActivateSvm(svmMoid);
            }
            catch (VShieldRestException ex)
            {
                // 616 counts as success. Every other REST code is converted and thrown.
                if (ex.Response.resultCode != (int)EndpointResult.Code.SolutionIsAlreadyActivated) // Already Protected. We are ready to ignore this error - it's ok.
                {
                    ConvertAndThrowException(ex);
                }
            }
            catch (Exception ex)
            {
                ConvertAndThrowException(ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All necessary exceptions will be rethrew.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "exception cannot be null")]
        public bool IsSvmActivated(string svmMoid)
        {
            try
            {
                return Client.IsSvmActivated(svmMoid);
            }
            catch (Exception ex)
            {
                ConvertAndThrowException(ex);
            }

            return false; // just to avoid a compile error - we are never gonna be here
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The helper method that converts exception must handle all possible exceptions.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "exception cannot be null")]
        public void DeregisterSvm(string svmMoid)
        {
            try
            {
                // Unlike RegisterSvm, no result code is tolerated here.
                Client.DeactivateSvm(svmMoid);
            }
            catch (Exception ex)
            {
                ConvertAndThrowException(ex);
            }
        }

        /// <summary>
        /// Deactivates SVM objects, unregisters solution location, solution and vendor.
        /// </summary>
        /// <returns><see cref="IList{T}"/> of <see cref="VShieldManagerHelper.Error"/> containing a ready-to-display cauntht exception and an action that has caused it.</returns>
        public IList<Error> RemoveSolution(IEnumerable<string> svmMoids)
        {
            // Every step is attempted even after earlier failures. Only VShieldException is
            // collected, unconverted. Any other exception escapes and skips the remaining steps.
            // An empty svmMoids skips straight to location removal.
            var errors = new List<Error>();
            foreach (var svmMoid in svmMoids)
            {
                try
                {
                    Client.DeactivateSvm(svmMoid);
                }
                catch (VShieldException exception)
                {
                    errors.Add(new Error { Action = Error.Actions.SvmDeactivation, Exception = exception, MoId = svmMoid });
                }
            }

            try
            {
                Client.UnregisterSolutionLocation();
            }
            catch (VShieldException exception)
            {
                errors.Add(new Error { Action = Error.Actions.SolutionLocationDeregistration, Exception = exception });
            }

            try
            {
                Client.UnregisterSolution();
            }
            catch (VShieldException exception)
            {
                errors.Add(new Error { Action = Error.Actions.SolutionDeregistration, Exception = exception });
            }

            try
            {
                Client.UnregisterVendor();
            }
            catch (VShieldException exception)
            {
                errors.Add(new Error { Action = Error.Actions.VendorDeregistration, Exception = exception });
            }

            return errors;
        }

        /// <summary>
        /// Always throws, which IsSvmActivated and the constructor rely on. Mapping: 401 and 403
        /// become InvalidCredentialsException, 601, 603, 608 and 617 become
        /// RegistrationConflictException, and any other code becomes UnexpectedErrorException.
        /// </summary>
        private void ConvertAndThrowException(Exception exception)
        {
            try
            {
                // Rethrowing dispatches on type through the catch clauses below. The first match
                // wins, so more specific types must stay above Exception. The original's stack
                // trace is replaced, but it survives where it is passed on as InnerException.
                throw exception;
            }
            catch (VShieldRestException e)
            {
                switch (e.Response.resultCode)
                {
                    case (int)EndpointResult.Code.Unauthorized: // User has not been logged in
                    case (int)EndpointResult.Code.Forbidden: // The user has no privilege
                        throw new InvalidCredentialsException();

                    case (int)EndpointResult.Code.VendorIsAlreadyRegistered:
                    	throw new RegistrationConflictException(e.Message, e);

                    case (int)EndpointResult.Code.SolutionIsAlreadyRegistered:
                    case (int)EndpointResult.Code.LocationInformationIsAlreadySet:
                    	throw new RegistrationConflictException(e.Message, e);

                    case (int)EndpointResult.Code.IpAndPortAlreadyInUse:
                    	throw new RegistrationConflictException(e.Message, e);

                    default:
                        throw new UnexpectedErrorException(e);
                }
            }
            catch (VShieldUnsupportedVersionException e)
            {
                throw new ApiVersionNotSupportedException(e.Version);
            }
            catch (VShieldInteractionException e)
            {
                throw new UnexpectedErrorException(e);
            }
            catch (System.Net.WebException e)
            {
                // Transport failures become NetworkErrorException with the WebException kept as
                // inner.
                throw new NetworkErrorException(e);
            }
            catch (Exception e)
            {
                throw new UnexpectedErrorException(e);
            }
        }
    }
}
