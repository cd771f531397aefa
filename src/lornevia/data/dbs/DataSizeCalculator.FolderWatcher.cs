namespace lornevia.data.dbs
{
public partial class DataSizeCalculator
{
   private void startFolderWatcher()
   {
      // Every file below the folder is watched, so the running total follows creations, changes,
      // deletions and renames without a new traversal.
      watcher = new System.IO.FileSystemWatcher(folder.getAbsolutePath());
      watcher.IncludeSubdirectories = true;
      watcher.NotifyFilter = System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName | System.IO.NotifyFilters.Size | System.IO.NotifyFilters.LastWrite;
      watcher.Created += new System.IO.FileSystemEventHandler(onChanged);
      watcher.Changed += new System.IO.FileSystemEventHandler(onChanged);
      watcher.Deleted += new System.IO.FileSystemEventHandler(onChanged);
      watcher.Renamed += new System.IO.RenamedEventHandler(onRenamed);
      watcher.EnableRaisingEvents = true;
   }
}

}
