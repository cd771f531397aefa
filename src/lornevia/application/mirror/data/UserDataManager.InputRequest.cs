using System;
using lornevia.application.c4.services.output;
using lornevia.c4;
using lornevia.c4.services;
using lornevia.c4.utilities;
namespace lornevia.application.mirror.data
{
  public partial class UserDataManager
  {
    private partial class InputRequest
    {
        /// <summary>The data of the finished input: the paths of the files read from the store.</summary>
        private AsyncResult data;

        /// <summary>
        /// Copies the files the input brought into the request's directory and completes the
        /// request; when they can't be had or copied, the request ends failed.
        /// </summary>
        public virtual void resolve()
        {
            try
            {
                importedFiles = new java.util.ArrayList();
                string[] files = (string[]) Result.resolve(data);
                for (int i = 0; i < files.Length; i++)
                {
                    string target = System.IO.Path.Combine(directory, System.IO.Path.GetFileName(files[i]));
                    System.IO.File.Copy(files[i], target, true);
                    importedFiles.add(target);
                }
                resolved = true;
            }
            catch (System.Exception e)
            {
                enclosingInstance.logger.error("load failed for user=" + user + ", key=" + key + ": " + e.Message);
                failed = true;
                status = ImportStatus.Status.failed;
            }
            done();
        }

        public partial class Listener
        {
            public virtual lornevia.c4.AsyncResult status(InputService.InputStatus inputStatus, System.String status)
            {
                if (ImportStatus.Status.succeeded.ToString().Equals(status))
                {
                    enclosingInstance.enclosingInstance.logger.info("load succeeded for user=" + enclosingInstance.user + ", key=" + enclosingInstance.key);
                    enclosingInstance.status = ImportStatus.Status.succeeded;
                    // The files are copied on a thread of their own, so the service is not held up.
                    enclosingInstance.data = inputStatus.getData();
                    new java.lang.Thread(enclosingInstance.resolver).start();
                }
                else if (ImportStatus.Status.failed.ToString().Equals(status))
                {
                    enclosingInstance.enclosingInstance.logger.error("load failed for user=" + enclosingInstance.user + ", key=" + enclosingInstance.key);
                    enclosingInstance.failed = true;
                    enclosingInstance.status = ImportStatus.Status.failed;
                    enclosingInstance.done();
                }
                else if (ImportStatus.Status.cancelled.ToString().Equals(status))
                {
                    enclosingInstance.enclosingInstance.logger.info("load cancelled for user=" + enclosingInstance.user + ", key=" + enclosingInstance.key);
                    enclosingInstance.status = ImportStatus.Status.cancelled;
                    enclosingInstance.done();
                }
                return enclosingInstance.enclosingInstance.voidResult;
            }
        }
    }
  }
}
