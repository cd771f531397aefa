/*
 * Stores licensing state in three database tables: configured features, configured packages, and
 * the individual licenses checked out against them. It keeps each feature's and package's used
 * count in step with the license rows. Every public method locks on the instance and shares one
 * connection opened in the constructor; multi-step changes run in a transaction on that connection
 * and roll back on any failure. Rows are read by column position into DbFeature, DbPackage and
 * DbLicense holders, with selected columns passed through SecureConverter, and are then turned
 * into Feature, Package or ILicense objects. Callers construct the object, call initialize, load a
 * FeatureSet, and then check licenses out and release them.
 */
using System;
using System.Text;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using com.ms.vjsharp.cor;
using java.lang;
namespace lornevia.application.c4.services.licensing.Data
{
	using LicenseFactory = lornevia.application.c4.services.licensing.Common.LicenseFactory;
	using Feature = lornevia.application.c4.services.licensing.Common.Feature;
	using Package = lornevia.application.c4.services.licensing.Common.Package;
	using ILicense = lornevia.application.c4.services.LicenseGenerators.ILicense;
	
	using DataBaseUtilBaseImpl = lornevia.application.c4.services.util.DataBaseUtilBaseImpl;
	using LogToServer = lornevia.application.c4.services.util.LogToServer;
	using SecureConverter = lornevia.application.c4.services.licensing.Common.SecureConverter;

   /// <summary>
   /// The public entry points carry MethodImplOptions.Synchronized, which locks on this instance.
   /// The private helpers take no lock of their own and are reached only from those locked calls or
   /// from the constructor, so they rely on the caller's lock while they share dbConnection and any
   /// open transaction.
   /// </summary>
   [JavaInterfaces("2;lornevia/application/c4/services/licensing/Data/ILicenseDataSource;System/IDisposable;")]
public class LicenseDataSourceDB:ILicenseDataSource, System.IDisposable
	{
		private const System.String FEATURESET_TABLE = "featureset";
		private const System.String PACKAGESET_TABLE = "packageset";
		private const System.String LICENSESET_TABLE = "licenseset";
		/// <summary>
		/// Readers take SELECT * results by ordinal, so this column order is load-bearing:
		/// featureid must stay at 0, licensekey at 1 and licensesused at 2, matching
		/// createDbFeature.
		/// </summary>
		private const System.String sqlCreateFeatureSetTableParam = "([featureid] [varchar](50), PRIMARY KEY ([featureid]), [licensekey] [varchar](64),[licensesused] [varchar](max))";
		/// <summary>
		/// Column order must match createDbPackage: packageid 0, licensekey 1, licensesused 2,
		/// includedfeatures 3, featurekey 4.
		/// </summary>
		private const System.String sqlCreatePackageSetTableParam = "([packageid] [varchar](50), PRIMARY KEY ([packageid]), [licensekey] [varchar](64), [licensesused] [varchar](max), [includedfeatures] [varchar](max),[featurekey] [varchar](max))";
		/// <summary>
		/// Column order must match createDbLicense (ordinals 0 to 7). The primary key spans four
		/// columns, so the same licenseid may appear in several rows that differ in connection,
		/// user+host or feature.
		/// </summary>
		private const System.String sqlCreateLicenseSetTableParam = "([licenseid] [varchar](64),[connectionid] [varchar](64),[userhostid] [nvarchar](64),[featureid] [varchar](50), PRIMARY KEY ([licenseid],[connectionid],[userhostid],[featureid]), [starttimestamp] [varchar](max), [endtimestamp] [varchar](max), [includedfeatures] [varchar](max),[licensekey] [varchar](max))";
		// placeholder, supply the real key material
		private static readonly byte[] KEY = new byte[33];
		// placeholder, supply the real initialization vector
		private static readonly byte[] IV = new byte[34];
		/// <summary>
		/// Every command built here sets Connection to this field and Transaction to the caller's
		/// transaction or null. Dispose closes the connection and clears the field.
		/// </summary>
		private System.Data.Common.DbConnection dbConnection;
		/// <summary>
		/// Schema-qualified names, built once in InitializeComponent and spliced into every SQL
		/// string. For example, schema lic gives lic.featureset, lic.packageset and lic.licenseset.
		/// </summary>
		private System.String featureSetTable;
		private System.String packageSetTable;
		private System.String licenseSetTable;

      /// <summary>
      /// Opens the database connection at once, so constructing the object already needs a
      /// reachable database. The tables are not touched until initialize runs.
      /// </summary>
      [JavaThrownExceptions("1;java/lang/Exception;")]
      public LicenseDataSourceDB()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Delegates table setup to createTables. Run this before any read or write, because every
		/// query assumes the three tables exist.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  initialize()
		{
			createTables();
		}

		/// <summary>
		/// Returns true when getFeature yields a Feature. A row whose key resolves to -1 yields
		/// null and counts as absent, while a name or version mismatch throws. Errors from
		/// getFeature are wrapped a second time, so the final message nests the hasFeature prefix
		/// around the getFeature one.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual bool hasFeature(System.String feature_id)
		{
			var ret = false;
			try
			{
				Feature feature = getFeature(feature_id);
				ret = (feature != null)?true:false;
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("hasFeature: ");
				sb.Append(e.ToString());
				// rethrowException never returns normally, so ret is returned only when the lookup
				// itself succeeded.
				this.rethrowException(sb.ToString(), e);
			}
			return ret;
		}

		/// <summary>
		/// Passes a null transaction, the form used by every outside caller. The transactional
		/// overload below serves returnLicenseToPool, which must read inside its caller's
		/// transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual Feature getFeature(System.String feature_id)
		{
			Feature feature = getFeature(feature_id, null);
			return feature;
		}
		
		/// <summary>
		/// Selects the featureset row whose featureid equals feature_id. SingleRow lets the
		/// provider stop after the first row, and no matching row leaves feature null. The reader
		/// is closed in finally, so it never stays open on the shared connection, whatever path the
		/// method takes.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private Feature getFeature(System.String feature_id, System.Data.Common.DbTransaction transaction)
		{
			Feature feature = null;
		
			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createSelectCommand(featureSetTable, "featureid", feature_id, transaction);
				reader = command.ExecuteReader(CommandBehavior.SingleRow);
				if (reader != null && reader.Read())
				{
					DbFeature dbFeature = createDbFeature(reader);
					// createFeature can still return null when the stored key does not resolve;
					// that case is reported the same way as a missing row.
					feature = createFeature(dbFeature);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("getFeature: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                };
			}
			return feature;
		}
		
		/// <summary>
		/// Writes only the licensesused column. The Feature's current count is converted to text,
		/// encoded, and written to the row found by the feature's id.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  updateFeature(Feature feature, System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.String encode_str = encode(System.Convert.ToString(feature.getLicensesUsed()));
				// feature.ToString() supplies the featureid value, so it must reproduce the stored
				// id exactly. If it does not, no row matches, the one-row check below throws, and
				// the caller rolls back its transaction.
				System.Data.Common.DbCommand command = createUpdateLicensesUsedCommand(featureSetTable, "featureid", feature.ToString(), encode_str, transaction);
				if (command.ExecuteNonQuery() != 1)
				{
					throw new System.Exception("Failed to update feature " + feature.ToString());
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("updateFeature: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}

		/// <summary>
		/// Loads every featureset row and converts each one. Rows whose key resolves to -1 give
		/// null and are skipped, but a name or version mismatch throws and aborts the whole list.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual System.Collections.Generic.List<Feature> getFeatureList()
		{
			System.Collections.Generic.List<DbFeature> dbFeatureList = loadDbFeatures(null);
			System.Collections.Generic.List<Feature> ret = new System.Collections.Generic.List<Feature>(); 
			for(System.Collections.Generic.List<DbFeature>.Enumerator iterator = dbFeatureList.GetEnumerator(); iterator.MoveNext();)
			{
				DbFeature dbFeature = iterator.Current;
				
				Feature feature = createFeature(dbFeature);
				if(feature != null)
                {
					ret.Add(feature);
                }
			}
			System.Collections.Generic.List<Feature> ret2 = ret;
			return ret2;
		}

		/// <summary>
		/// Returns true when getPackage yields a Package. As in hasFeature, errors are wrapped
		/// twice before they leave.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual bool hasPackage(System.String package_id)
		{
			var ret = false;
			try
			{
				Package package_ = getPackage(package_id);
				ret = (package_ != null)?true:false;
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("hasPackage: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			return ret;
		}

		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual Package getPackage(System.String package_id)
		{
			Package pkg = getPackage(package_id, null);
			return pkg;
		}

		/// <summary>
		/// Public and synchronized, yet also called from returnLicenseToPool while another
		/// synchronized method already holds the lock. Monitor locks are reentrant, so the nested
		/// call proceeds instead of blocking.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual Package getPackage(System.String package_id, System.Data.Common.DbTransaction transaction)
		{
			Package pkg = null;
		
			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createSelectCommand(packageSetTable, "packageid", package_id, transaction);
				reader = command.ExecuteReader(CommandBehavior.SingleRow);
				// At most one row is converted. A key that resolves to -1 leaves pkg null, the
				// same as a missing row.
				if (reader != null && reader.Read())
				{
					DbPackage dbPackage = createDbPackage(reader);
					pkg = createPackage(dbPackage);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("getPackage: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                };
			}
			return pkg;
		}

		/// <summary>
		/// Package counterpart of updateFeature: the encoded count is written to the row whose
		/// packageid equals pkg.ToString(). Exactly one row must change.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  updatePackage(Package pkg, System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.String encode_str = encode(System.Convert.ToString(pkg.getLicensesUsed()));
				System.Data.Common.DbCommand command = createUpdateLicensesUsedCommand(packageSetTable, "packageid", pkg.ToString(), encode_str, transaction);
				if (command.ExecuteNonQuery() != 1)
				{
					throw new System.Exception("Failed to update package " + pkg.ToString());
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("updatePackage: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}

		/// <summary>
		/// Unlike getFeatureList, each createPackage result is added without a null check. A
		/// package row whose key resolves to -1 therefore appears as a null element of the list.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual System.Collections.Generic.List<Package> getPackageList()
		{
			System.Collections.Generic.List<DbPackage> dbPackageList = loadDbPackages(null);
			System.Collections.Generic.List<Package> ret = new System.Collections.Generic.List<Package>(); 
			for(System.Collections.Generic.List<DbPackage>.Enumerator iterator = dbPackageList.GetEnumerator(); iterator.MoveNext();)
			{
				DbPackage dbPackage = iterator.Current;
				
				Package pkg = createPackage(dbPackage);
				ret.Add(pkg);
			}
			System.Collections.Generic.List<lornevia.application.c4.services.licensing.Common.Package> ret2 = ret;
			return ret2;
		}

		/// <summary>
		/// Looks the id up as a feature first and tries a package with the same id only when no
		/// feature row exists, so a feature shadows a package sharing its id. The result is true
		/// only when hasAvailableLicense is true and hasExpired is false. An id matching neither
		/// returns false rather than throwing.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual bool hasLicenseAvailable(System.String feature_id)
		{
			var ret = false;
			Feature feature = this.getFeature(feature_id);
			if (feature != null)
			{
				ret = ((!feature.hasAvailableLicense()) || feature.hasExpired())?false:true;
			}
			else
			{
				Package pkg = this.getPackage(feature_id);
				if (pkg != null)
				{
					ret = ((!pkg.hasAvailableLicense()) || pkg.hasExpired())?false:true;
				}
			}
			return ret;
		}

		/// <summary>
		/// Selects by licenseid alone. Because the primary key also spans connectionid, userhostid
		/// and featureid, several rows may share the id, and SingleRow means only the first one
		/// read is converted. Returns null when nothing matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual ILicense getLicense(System.String licenseId)
		{
			ILicense license = null;
		
			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createSelectCommand(licenseSetTable, "licenseid", licenseId, null);
				reader = command.ExecuteReader(CommandBehavior.SingleRow);
				if (reader != null && reader.Read())
				{
					DbLicense dbLicense = createDbLicense(reader);
					license = createLicense(dbLicense);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("hasLicenseAvailable: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                };
			}
			return license;
		}

		/// <summary>
		/// Validates against the current Feature or Package before writing: the id must name one of
		/// them and its getLicense() must return true, otherwise the call throws before any
		/// transaction starts. The license row is then inserted. When updateCounter is true,
		/// whatever getLicensesUsed() reports on that same in-memory object is written back, in the
		/// same transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  addLicense(ILicense license, bool updateCounter)
		{
			Package pkg = null;
			// A feature wins over a package with the same id; the package is looked up only when
			// no feature row exists.
			Feature feature = this.getFeature(license.getFeatureID());
			if (feature == null)
			{
				pkg = this.getPackage(license.getFeatureID());
			}
			if (feature == null && pkg == null)
			{
				throw new System.Exception("Adding license for invalid feature " + license.getFeatureID());
			}
			if (feature != null && !feature.getLicense())
			{
				throw new System.Exception("Exceeded number of licenses for feature " + license.getFeatureID());
			}
			if (pkg != null && !pkg.getLicense())
			{
				throw new System.Exception("Exceeded number of licenses for package " + license.getFeatureID());
			}
			// The transaction opens only after validation, so the three early throws leave nothing
			// to roll back.
			System.Data.Common.DbTransaction transaction = dbConnection.BeginTransaction();
			
			try
			{
				System.Data.Common.DbCommand command = createInsertLicenseCommand(license, transaction);
				// Exactly one inserted row is required. A duplicate of the four-column key makes
				// the provider throw, which also ends in the rollback below.
				if (command.ExecuteNonQuery() != 1)
				{
					throw new System.Exception("Failed to add license " + license.getFeatureID());
				}
				// With updateCounter false the license row is added, but featureset and packageset
				// keep their stored counts.
				if (updateCounter)
				{
					if (feature != null)
                    {
						updateFeature(feature, transaction);
                    }
					else
                    {
						updatePackage(pkg, transaction);
                    }
				}
				transaction.Commit();
			}
			catch (System.Exception e)
			{
				// Rollback has to come before rethrowException, because that call never returns.
				transaction.Rollback();
				System.Text.StringBuilder sb = new System.Text.StringBuilder("addLicense: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}

		/// <summary>
		/// Removes one license row and decides whether it frees a pool slot. Licenses are counted
		/// per user+host and feature, so only the last row for that pair returns a license. For
		/// example, if u+h holds two rows for feature F, releasing the first sees a count of 2 and
		/// returns nothing, and releasing the second sees 1 and returns one. An unknown licenseId
		/// is a silent no-op.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  releaseLicense(System.String licenseId)
		{
			System.Data.Common.DbTransaction transaction = null;
			try
			{
				ILicense license = this.getLicense(licenseId);
				if (license != null)
				{
					System.String featureId = license.getFeatureID();
					transaction = dbConnection.BeginTransaction();
					// The count is taken inside the transaction, before removeLicense deletes the
					// row, so it includes the row being released. The key is rebuilt as userID, a
					// plus sign, then hostID, which is how createInsertLicenseCommand stored
					// userhostid.
					if (getLicenseCount(license.getUserID() + "+" + license.getHostID(), license.getFeatureID(), transaction) <= 1)
						returnLicenseToPool(featureId, 1, transaction);
					
					// removeLicense insists on exactly one deleted row. Several rows sharing the
					// licenseid make it throw, and the pool return above is rolled back with it.
					removeLicense(licenseId, transaction);
					transaction.Commit();
				}
			}
			catch (System.Exception e)
			{
				if (transaction != null)
					transaction.Rollback();
				System.Text.StringBuilder sb = new System.Text.StringBuilder("releaseLicense: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}

		/// <summary>
		/// Drops every license held by one user and host. The rows are listed outside the
		/// transaction; then each row's user+host and feature count decides whether one license
		/// goes back to its pool. Finally deleteLicenses removes all rows for the pair in a single
		/// statement. All counts are read before that delete, so each row sees the full number held
		/// for its feature. An empty list opens no transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  releaseLicensesUsed(System.String userID, System.String hostID)
		{
			System.Data.Common.DbTransaction transaction = null;
			try
			{
				System.Collections.Generic.List<DbLicense> dbLicenseList = loadDbLicenses(userID, hostID, null);
				if (dbLicenseList != null && dbLicenseList.Count > 0)
				{
					transaction = dbConnection.BeginTransaction();
				
					for(System.Collections.Generic.List<DbLicense>.Enumerator iterator = dbLicenseList.GetEnumerator(); iterator.MoveNext();)
					{
						DbLicense dbLicense = iterator.Current;
						
						if (getLicenseCount(dbLicense.userhostID, dbLicense.featureID, transaction) <= 1)
							returnLicenseToPool(dbLicense.featureID, 1, transaction);
					}
					deleteLicenses(userID, hostID, transaction);
					transaction.Commit();
				}
			}
			catch (System.Exception e)
			{
				if (transaction != null)
					transaction.Rollback();
				System.Text.StringBuilder sb = new System.Text.StringBuilder("releaseLicensesUsed: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}

		/// <summary>
		/// Calls reset() on the loaded license and rewrites its start and end timestamps and
		/// licensekey. The update runs with a null transaction, so it stands alone. Returns null,
		/// without touching the database, when the id is unknown.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual ILicense renewLicense(System.String licenseId)
		{
			ILicense license = this.getLicense(licenseId);
			if (license != null)
			{
				license.reset();
				updateLicense(license, null);
			}
			ILicense license2 = license;
			return license2;
		}

		/// <summary>
		/// loadDbLicenses(null, null) binds to the identifiers overload, and a null identifier
		/// array makes createSelectCommand fall back to a plain SELECT *. This overload therefore
		/// returns every license row.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual System.Collections.Generic.List<ILicense> getLicenseList()
		{
			System.Collections.Generic.List<DbLicense> dbLicenseList = loadDbLicenses(null, null);
			System.Collections.Generic.List<ILicense> ret = new System.Collections.Generic.List<ILicense>(); 
			 try
			{
				for(System.Collections.Generic.List<DbLicense>.Enumerator iterator = dbLicenseList.GetEnumerator(); iterator.MoveNext();)
				{
					DbLicense dbLicense = iterator.Current;
					ILicense l = createLicense(dbLicense);
					ret.Add(l);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("getLicenseList: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			System.Collections.Generic.List<ILicense> ret2 = ret;
			return ret2;
		}

		/// <summary>
		/// Filters on userhostid formed as userID and hostID joined by a plus sign, the same form
		/// the insert writes. For example, user u1 on host h1 matches rows whose userhostid is
		/// u1+h1.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual System.Collections.Generic.List<ILicense> getLicenseList(System.String userID, System.String hostID)
		{
			System.Collections.Generic.List<DbLicense> dbLicenseList = loadDbLicenses(userID, hostID, null);
			System.Collections.Generic.List<ILicense> ret = new System.Collections.Generic.List<ILicense>(); 
			 try
			{
				for(System.Collections.Generic.List<DbLicense>.Enumerator iterator = dbLicenseList.GetEnumerator(); iterator.MoveNext();)
				{
					DbLicense dbLicense = iterator.Current;
					ILicense l = createLicense(dbLicense);
					ret.Add(l);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("getLicenseList: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			System.Collections.Generic.List<ILicense> ret2 = ret;
			return ret2;
		}

		/// <summary>
		/// Each element of identifiers is a raw SQL condition, joined with AND and inserted
		/// verbatim by createSelectCommand, so each must already be valid SQL text. A null or empty
		/// array returns all rows.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual System.Collections.Generic.List<ILicense> getLicenseList(System.String[] identifiers)
		{
			System.Collections.Generic.List<DbLicense> dbLicenseList = loadDbLicenses(identifiers, null);
			System.Collections.Generic.List<ILicense> ret = new System.Collections.Generic.List<ILicense>(); 
			 try
			{
				for(System.Collections.Generic.List<DbLicense>.Enumerator iterator = dbLicenseList.GetEnumerator(); iterator.MoveNext();)
				{
					DbLicense dbLicense = iterator.Current;
					ILicense l = createLicense(dbLicense);
					ret.Add(l);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("getLicenseList: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			System.Collections.Generic.List<ILicense> ret2 = ret;
			return ret2;
		}

		/// <summary>
		/// Reconciles features first, then packages, each in its own transaction. A failure in the
		/// package step therefore leaves the committed feature changes in place.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  loadFeatureSet(FeatureSet fs)
		{
			loadFeatures(fs);
			loadPackages(fs);
		}

		/// <summary>
		/// Deletes licenses whose decoded end timestamp lies before now, one row at a time inside a
		/// single transaction. Each removeLicense happens before the next count, so duplicates
		/// behave like successive releases. For example, two expired rows for the same user+host
		/// and feature F first see a count of 2 (nothing returned, row removed) and then 1 (one
		/// license returned to F).
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  releaseExpiredLicenses()
		{
			System.Data.Common.DbTransaction transaction = null;
			try
			{
				// The expired list is read with a null transaction, before the transaction below
				// opens.
				System.Collections.Generic.List<DbLicense> dbLicenseList = getExpiredLicenses(null);
				if (dbLicenseList != null && dbLicenseList.Count > 0)
				{
					transaction = dbConnection.BeginTransaction();
				
					for(System.Collections.Generic.List<DbLicense>.Enumerator iterator = dbLicenseList.GetEnumerator(); iterator.MoveNext();)
					{
						DbLicense dbLicense = iterator.Current;
						
						if (getLicenseCount(dbLicense.userhostID, dbLicense.featureID, transaction) <= 1)
							returnLicenseToPool(dbLicense.featureID, 1, transaction);
						removeLicense(dbLicense.id, transaction);
					}
					transaction.Commit();
				}
			}
			catch (System.Exception e)
			{
				if (transaction != null)
					transaction.Rollback();
				this.rethrowException("Failed to release expired licenses.", e);
			}
		}

		/// <summary>
		/// Resets all usage: deletes every license row and sets every feature and package count
		/// back to zero, in one transaction. Feature and package rows are listed first, outside it,
		/// and their other columns are left as stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  releaseLicenses()
		{
			System.Data.Common.DbTransaction transaction = null;
			try
			{
				System.Collections.Generic.List<DbFeature> features = loadDbFeatures(null);
				System.Collections.Generic.List<DbPackage> packages = loadDbPackages(null);
				transaction = dbConnection.BeginTransaction();
				deleteLicenses(transaction);
				if (features != null && features.Count > 0)
				{
					for(System.Collections.Generic.List<DbFeature>.Enumerator iterator = features.GetEnumerator(); iterator.MoveNext();)
					{
						DbFeature feature = iterator.Current;
						
						// licensesUsed was decoded when the row was loaded. It is replaced with
						// plain 0 and encoded again, because every reader decodes this column.
						feature.licensesUsed = "0";
						encode(feature);
						updateDbFeatureLicenses(feature, transaction);
					}
				}
				if (packages != null && packages.Count > 0)
				{
					for(System.Collections.Generic.List<DbPackage>.Enumerator iterator = packages.GetEnumerator(); iterator.MoveNext();)
					{
						DbPackage pkg = iterator.Current;
						
						pkg.licensesUsed = "0";
						// encode(DbPackage) re-encodes includedFeatures as well, but
						// updateDbPackageLicenses writes only the count, so only the count change
						// reaches the table.
						encode(pkg);
						updateDbPackageLicenses(pkg, transaction);
					}
				}
				transaction.Commit();
			}
			catch (System.Exception e)
			{
				if (transaction != null)
					transaction.Rollback();
				this.rethrowException("Failure in release licenses. Rollback.", e);
			}
		}

		/// <summary>
		/// Returns every license held by one connection and deletes its rows. Unlike the
		/// per-license release, each feature is credited with its full tally: rows F, F and G give
		/// {F: 2, G: 1}, so F gets 2 back and G gets 1. The delete does not check how many rows it
		/// removed, so an unknown connection commits an empty change.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized), JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  releaseConnection(System.String connectionId)
		{
			System.Data.Common.DbTransaction transaction = null;
			try
			{
				// Tallied with a null transaction, just before the transaction opens on the next
				// line. The map is ordered by feature id.
				System.Collections.Generic.SortedDictionary<System.String, System.Int32> checkedOutFeatures = getCheckedOutFeatures_byConnectID(connectionId, null);
				transaction = dbConnection.BeginTransaction();
				
				if (checkedOutFeatures != null && checkedOutFeatures.Count > 0)
                {
					returnFeatureLicenses(checkedOutFeatures, transaction);
                }
				deleteLicensesByConnectID(connectionId, transaction);
				transaction.Commit();
			}
			catch (System.Exception e)
			{
				if (transaction != null)
					transaction.Rollback();
				System.Text.StringBuilder sb = new System.Text.StringBuilder("releaseConnection: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}
		
		/// <summary>
		/// Always throws. The title and the exception text are joined, sent to LogToServer and the
		/// trace error output, and become the message of a new System.Exception. The original
		/// exception is not attached as InnerException, so only its text survives. Callers already
		/// append e.ToString() to the title, so that text appears twice in the final message.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  rethrowException(System.String title, System.Exception e)
		{
			System.Text.StringBuilder ret = new System.Text.StringBuilder(title);
			ret.Append(e);
			LogToServer.error(this, ret.ToString());
			System.Diagnostics.Trace.TraceError("LicenseDataSourceDB: " + ret.ToString());
			throw new System.Exception(ret.ToString());
		}
		
		/// <summary>
		/// Writes an Error entry with event id 0 to the Application log under a fixed source name.
		/// The source is registered first when it does not exist yet.
		/// </summary>
		private static void  writeErrorLog(System.String message)
		{
			System.String sSource = "C4 License Web Service";
			System.String sLog = "Application";
			if (!System.Diagnostics.EventLog.SourceExists(sSource))
				System.Diagnostics.EventLog.CreateEventSource(sSource, sLog);
			System.Diagnostics.EventLog.WriteEntry(sSource, message, System.Diagnostics.EventLogEntryType.Error, 0);
		}
		
		/// <summary>
		/// Builds the connection from DataBaseUtilBaseImpl's connection string and provider
		/// factory, then opens it. Each table name is then prefixed with the configured schema and
		/// a dot. Failures here are not caught and propagate out of the constructor.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  InitializeComponent()
		{
			System.String connStr = DataBaseUtilBaseImpl.connStrBuilder();
			dbConnection = DataBaseUtilBaseImpl.getDBProviderFactory().CreateConnection();
			dbConnection.ConnectionString = connStr;
			dbConnection.Open();
			
			System.String sName = DataBaseUtilBaseImpl.getSchemaNameFromProperty();
			featureSetTable = (new System.Text.StringBuilder()).Append(sName).Append(".").Append(FEATURESET_TABLE).ToString();
			packageSetTable = (new System.Text.StringBuilder()).Append(sName).Append(".").Append(PACKAGESET_TABLE).ToString();
			licenseSetTable = (new System.Text.StringBuilder()).Append(sName).Append(".").Append(LICENSESET_TABLE).ToString();
		}

		/// <summary>
		/// Hands dbSetup the unqualified table names together with their column lists. All later
		/// queries use the schema-qualified fields instead.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  createTables()
		{
			DataBaseUtilBaseImpl.dbSetup(FEATURESET_TABLE, sqlCreateFeatureSetTableParam);
			DataBaseUtilBaseImpl.dbSetup(PACKAGESET_TABLE, sqlCreatePackageSetTableParam);
			DataBaseUtilBaseImpl.dbSetup(LICENSESET_TABLE, sqlCreateLicenseSetTableParam);
		}

		/// <summary>
		/// Three-way reconcile of featureset against fs.getFeatures(). removeList starts as every
		/// stored row. Each configured feature that matches a stored row moves from removeList to
		/// updateList, with its key replaced and its stored count kept. Each unmatched feature goes
		/// to addList with count 0, and whatever remains in removeList is deleted. For example,
		/// stored {A, B} and configured {B, C} give update {B}, add {C}, remove {A}.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  loadFeatures(FeatureSet fs)
		{
			try
			{
				System.Collections.Generic.List<DbFeature> addList = new System.Collections.Generic.List<DbFeature>(); 
				System.Collections.Generic.List<DbFeature> updateList = new System.Collections.Generic.List<DbFeature>(); 
				System.Collections.Generic.List<DbFeature> removeList = loadDbFeatures(null);
				
				System.Collections.Generic.SortedDictionary<System.String, lornevia.application.c4.services.licensing.Common.Feature> featureSet = fs.getFeatures();
				// With no stored rows, every configured feature is simply added with count 0.
				if (removeList != null && removeList.Count > 0)
				{
					for(System.Collections.Generic.SortedDictionary<System.String, Feature>.Enumerator iterator = featureSet.GetEnumerator(); iterator.MoveNext();)
					{
						System.Collections.Generic.KeyValuePair<System.String, Feature> entry = iterator.Current;
						
						// A probe carrying only the id, with an empty key and count, is compared
						// with each stored row through DbFeature.Equals. The scan is linear, so
						// matching n configured features against m stored rows takes up to n times
						// m comparisons.
						DbFeature temp = new DbFeature(entry.Key, "", "");
					
						int pos = - 1;
						for (int i = 0; i < removeList.Count; i++)
						{
							if (removeList[i].Equals(temp))
							{
								pos = i;
								break;
							}
						}
						if (pos >= 0)
						{
							DbFeature dbFeature = removeList[pos];
							removeList.RemoveAt(pos);
							Feature feature = entry.Value;
							dbFeature.key = feature.getEncodedKey();
							// The kept licensesUsed was decoded on load, so it must be encoded
							// again before the row is written back.
							encode(dbFeature);
							updateList.Add(dbFeature);
						}
						else
						{
							Feature feature = entry.Value;
							DbFeature dbFeature = new DbFeature(feature.ToString(), feature.getEncodedKey(), "0");
							encode(dbFeature);
							addList.Add(dbFeature);
						}
					}
				}
				else
				{
					for(System.Collections.Generic.SortedDictionary<System.String, Feature>.Enumerator iterator = featureSet.GetEnumerator(); iterator.MoveNext();)
					{
						System.Collections.Generic.KeyValuePair<System.String, Feature> entry = iterator.Current;
						DbFeature dbFeature = new DbFeature(entry.Key, entry.Value.getEncodedKey(), "0");
						encode(dbFeature);
						addList.Add(dbFeature);
					}
				}
				// All three lists are written in one transaction: removals, then updates, then
				// inserts.
				updateDbFeatures(removeList, addList, updateList);
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("loadFeatures: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}
		
		/// <summary>
		/// Same reconcile for packageset. A matched package also takes the configured
		/// includedFeatures and featureKey, besides the new key, while its stored count is kept.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  loadPackages(FeatureSet fs)
		{
		
			try
			{
				System.Collections.Generic.List<DbPackage> addList = new System.Collections.Generic.List<DbPackage>(); 
				System.Collections.Generic.List<DbPackage> updateList = new System.Collections.Generic.List<DbPackage>(); 
				System.Collections.Generic.List<DbPackage> removeList = loadDbPackages(null);
			

				System.Collections.Generic.SortedDictionary<System.String, lornevia.application.c4.services.licensing.Common.Package> featureSet = fs.getPackages();
				if (removeList != null && removeList.Count > 0)
				{
					for(System.Collections.Generic.SortedDictionary<System.String, Package>.Enumerator iterator = featureSet.GetEnumerator(); iterator.MoveNext();)
					{
						System.Collections.Generic.KeyValuePair<System.String, Package> entry = iterator.Current;
						
						DbPackage temp = new DbPackage(entry.Key, "", "", "", "");
					
						int pos = - 1;
						for (int i = 0; i < removeList.Count; i++)
						{
							if (removeList[i].Equals(temp))
							{
								pos = i;
								break;
							}
						}
						if (pos >= 0)
						{
							DbPackage dbPackage = removeList[pos];
							removeList.RemoveAt(pos);
							Package pkg = entry.Value;
							dbPackage.key = pkg.getEncodedKey();
							dbPackage.includedFeatures = pkg.getIncludedFeaturesString();
							dbPackage.featureKey = pkg.getFeatureKey();
							// encode(DbPackage) encodes licensesUsed and includedFeatures; key and
							// featureKey are stored as given.
							encode(dbPackage);
							updateList.Add(dbPackage);
						}
						else
						{
							Package pkg = entry.Value;
							DbPackage dbPackage = new DbPackage(pkg.ToString(), pkg.getEncodedKey(), "0", pkg.getIncludedFeaturesString(), pkg.getFeatureKey());
							encode(dbPackage);
							addList.Add(dbPackage);
						}
					}
				}
				else
				{
					for(System.Collections.Generic.SortedDictionary<System.String, Package>.Enumerator iterator = featureSet.GetEnumerator(); iterator.MoveNext();)
					{
						System.Collections.Generic.KeyValuePair<System.String, Package> entry = iterator.Current;
						DbPackage dbPackage = new DbPackage(entry.Key, entry.Value.getEncodedKey(), "0", entry.Value.getIncludedFeaturesString(), entry.Value.getFeatureKey());
						encode(dbPackage);
						addList.Add(dbPackage);
					}
				}
				updateDbPackages(removeList, addList, updateList);
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("loadPackages: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}

		/// <summary>
		/// Deletes by licenseid and requires exactly one affected row. Zero rows (already gone) and
		/// several rows (shared id) both throw.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  removeLicense(System.String licenseId, System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.Data.Common.DbCommand command = createDeleteLicenseCommand("licenseid", licenseId, transaction);
				if (command.ExecuteNonQuery() != 1)
				{
					throw new System.Exception("Failed to remove license " + licenseId);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("removeLicense: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}
		
		/// <summary>
		/// Tallies the connection's license rows by featureid; for example, rows F, G, F give {F:
		/// 2, G: 1}. Returns an empty map when the connection holds nothing, and null only if
		/// ExecuteReader returned null.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private System.Collections.Generic.SortedDictionary<System.String, System.Int32> getCheckedOutFeatures_byConnectID(System.String connectionId, System.Data.Common.DbTransaction transaction)
		{
			System.Collections.Generic.SortedDictionary<System.String, System.Int32> retVal = null;
		
			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createGetLicenseByConnectIDCommand(connectionId, transaction);
				reader = command.ExecuteReader(CommandBehavior.Default);
				if (reader != null)
				{
					retVal = new System.Collections.Generic.SortedDictionary<System.String, System.Int32>();
				
					while (reader.Read())
					{
						// Ordinal 3 is featureid in the licenseset column order. A NULL there
						// reads as the empty string and is tallied under it.
						System.String feature_id = getStringFromReader(reader, 3);
						if (!retVal.ContainsKey(feature_id))
							retVal[feature_id] = 0;
						
						int feature_id_count = retVal[feature_id] + 1;
						retVal[feature_id] = feature_id_count;
					}
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("getCheckedOutFeatures_byConnectID: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                }
			}
			System.Collections.Generic.SortedDictionary<System.String, int> ret = retVal;
			return ret;
		}
		
		/// <summary>
		/// Reads every featureset row into a DbFeature with licensesUsed already decoded. No
		/// Feature is built here, so rows with unresolvable keys are kept, which lets
		/// releaseLicenses and loadFeatures still reach them.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private System.Collections.Generic.List<DbFeature> loadDbFeatures(System.Data.Common.DbTransaction transaction)
		{
			System.Collections.Generic.List<DbFeature> ret = null;
		
			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createSelectAllCommand(featureSetTable, transaction);
				reader = command.ExecuteReader(CommandBehavior.Default);
				if (reader != null)
				{
					ret = new System.Collections.Generic.List<DbFeature>(); 
					
					while (reader.Read())
					{
						DbFeature dbFeature = createDbFeature(reader);
						ret.Add(dbFeature);
					}
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("loadDbFeatures: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                };
			}
			System.Collections.Generic.List<DbFeature> ret2 = ret;
			return ret2;
		}
		
		/// <summary>
		/// Applies deletions, then updates, then inserts in a new transaction of its own. Any
		/// failure, including a statement that affects other than one row, rolls back all three. A
		/// null list is skipped.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  updateDbFeatures(System.Collections.Generic.List<DbFeature> removeList, System.Collections.Generic.List<DbFeature> addList, System.Collections.Generic.List<DbFeature> updateList)
		{
			System.Data.Common.DbTransaction transaction = dbConnection.BeginTransaction();
			
			try
			{
				if (removeList != null)
				{
					for (int i = 0; i < removeList.Count; i++)
					{
						DbFeature dbFeature = removeList[i];
						removeDbFeature(dbFeature, transaction);
					}
				}
				if (updateList != null)
				{
					for (int i = 0; i < updateList.Count; i++)
					{
						DbFeature dbFeature = updateList[i];
						updateDbFeature(dbFeature, transaction);
					}
				}
				if (addList != null)
				{
					for (int i = 0; i < addList.Count; i++)
					{
						DbFeature dbFeature = addList[i];
						addDbFeature(dbFeature, transaction);
					}
				}
				transaction.Commit();
			}
			catch (System.Exception e)
			{
				transaction.Rollback();
				this.rethrowException("Failure in updateDbFeatures.", e);
			}
		}

		/// <summary>
		/// Package counterpart of loadDbFeatures: licensesUsed and includedFeatures come back
		/// decoded, key and featureKey as stored.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private System.Collections.Generic.List<DbPackage> loadDbPackages(System.Data.Common.DbTransaction transaction)
		{
			System.Collections.Generic.List<DbPackage> ret = null;
		
			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createSelectAllCommand(packageSetTable, transaction);
				reader = command.ExecuteReader(CommandBehavior.Default);
				if (reader != null)
				{
					ret = new System.Collections.Generic.List<DbPackage>(); 
					
					while (reader.Read())
					{
						DbPackage dbPackage = createDbPackage(reader);
						ret.Add(dbPackage);
					}
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("loadDbPackages: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                };
			}
			System.Collections.Generic.List<DbPackage> ret2 = ret;
			return ret2;
		}
		
		/// <summary>
		/// Turns a user and host into one condition on userhostid, escaped and N-prefixed for the
		/// nvarchar column. For example, user u1 and host h1 give userhostid = N'u1+h1'.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private System.Collections.Generic.List<DbLicense> loadDbLicenses(System.String userID, System.String hostID, System.Data.Common.DbTransaction transaction)
		{
			System.String userHostID = System.String.Format("{0}+{1}",userID,hostID);
			System.String[] predicate = new System.String[]{"userhostid = N'"+escapeSql(userHostID)+"'"};
			System.Collections.Generic.List<DbLicense> ret = this.loadDbLicenses(predicate, transaction);
			return ret;
		}
		
		/// <summary>
		/// Passes the AND-joined conditions to createSelectCommand and converts each row with
		/// createDbLicense, so timestamps and included features come back decoded.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private System.Collections.Generic.List<DbLicense> loadDbLicenses(System.String[] identifiers, System.Data.Common.DbTransaction transaction)
		{
			System.Collections.Generic.List<DbLicense> ret = null;
		
			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createSelectCommand(licenseSetTable, identifiers, transaction);
				reader = command.ExecuteReader(CommandBehavior.Default);
				if(reader != null)
				{
					ret = new System.Collections.Generic.List<DbLicense>(); 
					while(reader.Read())
					{
						DbLicense dbLicense = this.createDbLicense(reader);
						ret.Add(dbLicense);
					}
				} 
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("loadDbLicenses: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                };
			}
			System.Collections.Generic.List<DbLicense> ret2 = ret;
			return ret2;
		}
		
		/// <summary>
		/// Same remove, update, add order and single transaction as updateDbFeatures, applied to
		/// packageset.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  updateDbPackages(System.Collections.Generic.List<DbPackage> removeList, System.Collections.Generic.List<DbPackage> addList, System.Collections.Generic.List<DbPackage> updateList)
		{
			System.Data.Common.DbTransaction transaction = dbConnection.BeginTransaction();
			
			try
			{
				if(removeList != null)
				{
					for(int i = 0; i < removeList.Count; i++)
					{
						DbPackage dbPackage = removeList[i];
						removeDbPackage(dbPackage, transaction);
					}
				}
				if(updateList != null)
				{
					for(int i = 0; i < updateList.Count; i++)
					{
						DbPackage dbPackage = updateList[i];
						updateDbPackage(dbPackage, transaction);
					}
				}
				if(addList != null)
				{
					for(int i = 0; i < addList.Count; i++)
					{
						DbPackage dbPackage = addList[i];
						addDbPackage(dbPackage, transaction);
					}
				}
				transaction.Commit();
			}
			catch (System.Exception e)
			{
				transaction.Rollback();
				this.rethrowException("Failure in updateDbPackages.", e);
			}
		}
		
		/// <summary>
		/// Scans the whole licenseset table and keeps rows whose decoded end timestamp is earlier
		/// than DateTime.Now. The timestamp is parsed with DateTime.Parse under the current
		/// culture. It was written from getExpiryTimestamp().ToString(), so the format and the
		/// parse have to agree; a value that does not parse throws and aborts the whole scan.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private System.Collections.Generic.List<DbLicense> getExpiredLicenses(System.Data.Common.DbTransaction transaction)
		{
			System.Collections.Generic.List<DbLicense> retVal = null;

			System.Data.Common.DbDataReader reader = null;
			try
			{
				System.Data.Common.DbCommand command = createSelectAllCommand(licenseSetTable, transaction);
				reader = command.ExecuteReader(CommandBehavior.Default);
				if(reader != null)
				{
					retVal = new System.Collections.Generic.List<DbLicense>(); 
					// now is taken once, so every row is compared with the same instant.
					System.DateTime now = DateTime.Now;
					while(reader.Read())
					{
						DbLicense dbLicense = this.createDbLicense(reader);
						if(DateTime.Parse(dbLicense.end_timestamp).CompareTo(now) < 0)
                        {
							retVal.Add(dbLicense);
                        }
					}
				} 
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("getExpiredLicenses: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
			finally
			{
				if(reader != null)
                {
					reader.Close();
                };
			}
			System.Collections.Generic.List<DbLicense> ret = retVal;
			return ret;
		}

		/// <summary>
		/// Credits each feature or package in the map with its tally through returnLicenseToPool,
		/// all inside the caller's transaction.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  returnFeatureLicenses(System.Collections.Generic.SortedDictionary<System.String, System.Int32> features, System.Data.Common.DbTransaction transaction)
		{
			for (System.Collections.Generic.SortedDictionary<System.String, System.Int32>.Enumerator iterator = features.GetEnumerator(); iterator.MoveNext(); )
			{
				System.Collections.Generic.KeyValuePair<System.String, System.Int32> entry = iterator.Current;
				returnLicenseToPool(entry.Key, entry.Value, transaction);
			}
		}
		
		/// <summary>
		/// Counts licenseset rows for one user+host and feature. The scalar is turned to text and
		/// parsed with Integer.decode; COUNT(*) yields a plain decimal such as 2, which parses to
		/// 2.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private int getLicenseCount(System.String userHostID, System.String featureId, System.Data.Common.DbTransaction transaction)
		{
			int ret = 0;
		
			try
			{
				System.Data.Common.DbCommand command = createCountCommand(userHostID, featureId, transaction);
				ret = Integer.decode(command.ExecuteScalar().ToString()).intValue();
			}
			catch (System.Exception e)
			{
				this.rethrowException("LicenseDataSourceDB::getLicenseCount", e);
			}
			return ret;
		}
		
		/// <summary>
		/// Gives nLicenses back to the feature with this id, or else to the package with it; if
		/// neither exists, nothing happens. The object is reloaded inside the transaction, so
		/// releaseLicense works on the count as it stands there, and the result is written back in
		/// the same transaction.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  returnLicenseToPool(System.String featureID, int nLicenses, System.Data.Common.DbTransaction transaction)
		{
			var feature = this.getFeature(featureID, transaction);
			if (feature != null)
			{
				feature.releaseLicense(nLicenses);
				updateFeature(feature, transaction);
			}
			else
			{
				var pkg = this.getPackage(featureID, transaction);
				if (pkg != null)
				{
					pkg.releaseLicense(nLicenses);
					updatePackage(pkg, transaction);				
				}
			}
		}
		
		/// <summary>
		/// Deletes every row for the connection with no row-count check, so deleting zero rows is
		/// accepted.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  deleteLicensesByConnectID(System.String connectionID, System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.Data.Common.DbCommand command = createDeleteLicenseCommand("connectionid", connectionID, transaction);
				command.ExecuteNonQuery();
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("deleteLicensesByConnectID: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}
		
		/// <summary>
		/// Deletes every row for the user+host pair, built the same way as in loadDbLicenses, with
		/// no row-count check.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  deleteLicenses(System.String userID, System.String hostID, System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.String userHostID = System.String.Format("{0}+{1}",userID,hostID);
				System.Data.Common.DbCommand command = createDeleteLicenseCommand("userhostid", userHostID, transaction);
				command.ExecuteNonQuery();
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("deleteLicenses: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}
		
		/// <summary>
		/// Empties licenseset entirely, inside the caller's transaction.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  deleteLicenses(System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.Data.Common.DbCommand command = createDeleteAllCommand(licenseSetTable, transaction);
				command.ExecuteNonQuery();
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("deleteLicenses: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}
		
		/// <summary>
		/// Rewrites the encoded start and end timestamps and the licensekey for one licenseid;
		/// includedfeatures is left unchanged. Exactly one row must match.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  updateLicense(ILicense license, System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.Data.Common.DbCommand command = createUpdateLicenseCommand(license, transaction);
				if (command.ExecuteNonQuery() != 1)
				{
					throw new System.Exception("Failed to update license " + license.getFeatureID());
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("updateLicense: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
		}
		
		/// <summary>
		/// Inserts one featureset row from the holder's values as they are. Nothing here encodes,
		/// so the holder must already have been through encode(DbFeature).
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private void  addDbFeature(DbFeature dbFeature, System.Data.Common.DbTransaction transaction)
		{
			try
			{
				System.String cmdText = "INSERT INTO " + featureSetTable + " " + "( featureid,licensekey,licensesused ) " + " Values " + "(" + "'" + escapeSql(dbFeature.id) + "'" + ", " + "'" + escapeSql(dbFeature.key) + "'" + ", " + "'" + escapeSql(dbFeature.licensesUsed) + "'" + ")";
				System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
				command.Connection = dbConnection;
				command.Transaction = transaction;
				if (command.ExecuteNonQuery() != 1)
				{
					throw new System.Exception("Failed to add feature " + dbFeature.id);
				}
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("addDbFeature: ");
				sb.Append(e.ToString());
				this.rethrowException(sb.ToString(), e);
			}
        }

        /// <summary>
        /// Deletes by featureid and requires exactly one affected row.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void removeDbFeature(DbFeature dbFeature, System.Data.Common.DbTransaction transaction)
        {
            try
            {
                var cmdText = "DELETE FROM " + featureSetTable + " WHERE " + "featureid" + "=" + "'" + escapeSql(dbFeature.id) + "'";
                var command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new System.Exception("Failed to remove feature " + dbFeature.id);
                }
            }
            catch (System.Exception e)
            {
                var sb = new System.Text.StringBuilder("removeDbFeature: ");
                sb.Append(e.ToString());
                this.rethrowException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Writes both key and count for an existing feature row; the count must already be
        /// encoded.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void updateDbFeature(DbFeature dbFeature, System.Data.Common.DbTransaction transaction)
        {
            try
            {
                System.String cmdText = "UPDATE " + featureSetTable + " SET " + "licensekey" + "=" + "'" + escapeSql(dbFeature.key) + "'" + ", " + "licensesused" + "=" + "'" + escapeSql(dbFeature.licensesUsed) + "'" + " WHERE " + "featureid" + "=" + "'" + escapeSql(dbFeature.id) + "'";
                System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new System.Exception("Failed to update feature " + dbFeature.id);
                }
            }
            catch (System.Exception e)
            {
                var sb = new System.Text.StringBuilder("updateDbFeature: ");
                sb.Append(e.ToString());
                this.rethrowException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Writes only the count column and leaves licensekey as stored. The one-row check makes
        /// releaseLicenses fail if a feature row vanished after it was listed.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void updateDbFeatureLicenses(DbFeature dbFeature, System.Data.Common.DbTransaction transaction)
        {
            try
            {
                System.String cmdText = "UPDATE " + featureSetTable + " SET " + "licensesused" + "=" + "'" + escapeSql(dbFeature.licensesUsed) + "'" + " WHERE " + "featureid" + "=" + "'" + escapeSql(dbFeature.id) + "'";
                System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new System.Exception("Failed to update feature " + dbFeature.id);
                }
            }
            catch (System.Exception e)
            {
                var sb = new System.Text.StringBuilder("updateDbFeatureLicenses: ");
                sb.Append(e.ToString());
                this.rethrowException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// licensesUsed and includedFeatures must already be encoded; key and featureKey go in as
        /// given.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void addDbPackage(DbPackage dbPackage, System.Data.Common.DbTransaction transaction)
        {
            try
            {
                System.String cmdText = "INSERT INTO " + packageSetTable + "( packageid,licensekey,licensesused,includedfeatures,featurekey )" + " Values ( " + "'" + escapeSql(dbPackage.id) + "'" + ", " + "'" + escapeSql(dbPackage.key) + "'" + ", " + "'" + escapeSql(dbPackage.licensesUsed) + "'" + ", " + "'" + escapeSql(dbPackage.includedFeatures) + "'" + ", " + "'" + escapeSql(dbPackage.featureKey) + "'" + " )";
                System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new System.Exception("Failed to add package " + dbPackage.id);
                }
            }
            catch (System.Exception e)
            {
                var sb = new System.Text.StringBuilder("addDbPackage: ");
                sb.Append(e.ToString());
                this.rethrowException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Deletes by packageid and requires exactly one affected row.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void removeDbPackage(DbPackage dbPackage, System.Data.Common.DbTransaction transaction)
        {
            try
            {
                var cmdText = "DELETE FROM " + packageSetTable + " WHERE " + "packageid" + "=" + "'" + escapeSql(dbPackage.id) + "'";
                var command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new System.Exception("Failed to remove package " + dbPackage.id);
                }
            }
            catch (System.Exception e)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("removeDbPackage: ");
                sb.Append(e.ToString());
                this.rethrowException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Overwrites key, count, included features and feature key of an existing package row; the
        /// count and included features must already be encoded.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void updateDbPackage(DbPackage dbPackage, System.Data.Common.DbTransaction transaction)
        {
            try
            {
                System.String cmdText = "UPDATE " + packageSetTable + " SET " + "licensekey" + "=" + "'" + escapeSql(dbPackage.key) + "'" + ", " + "licensesused" + "=" + "'" + escapeSql(dbPackage.licensesUsed) + "'" + ", " + "includedfeatures" + "=" + "'" + escapeSql(dbPackage.includedFeatures) + "'" + ", " + "featurekey" + "=" + "'" + escapeSql(dbPackage.featureKey) + "'" + " WHERE " + "packageid" + "=" + "'" + escapeSql(dbPackage.id) + "'";
                System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new System.Exception("Failed to update package " + dbPackage.id);
                }
            }
            catch (System.Exception e)
            {
                var sb = new System.Text.StringBuilder("updateDbPackage: ");
                sb.Append(e.ToString());
                this.rethrowException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Writes only the count column of one package row and requires exactly one affected row.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void updateDbPackageLicenses(DbPackage dbPackage, System.Data.Common.DbTransaction transaction)
        {
            try
            {
                System.String cmdText = "UPDATE " + packageSetTable + " SET " + "licensesused" + "=" + "'" + escapeSql(dbPackage.licensesUsed) + "'" + " WHERE " + "packageid" + "=" + "'" + escapeSql(dbPackage.id) + "'";
                System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new System.Exception("Failed to update package " + dbPackage.id);
                }
            }
            catch (System.Exception e)
            {
                var sb = new System.Text.StringBuilder("updateDbPackageLicenses: ");
                sb.Append(e.ToString());
                this.rethrowException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// With one condition the loop body never runs and the last element stands alone. With
        /// {a=1, b=2} the text becomes SELECT * FROM t WHERE a=1 AND b=2.
        /// </summary>
        [JavaThrownExceptions("1;System/Exception;")]
        private System.Data.Common.DbCommand createSelectCommand(System.String table, System.String[] identifiers, System.Data.Common.DbTransaction transaction)
        {
            System.Data.Common.DbCommand ret;
            if (identifiers == null || identifiers.Length == 0)
                ret = this.createSelectAllCommand(table, transaction);
            else
            {
                System.String cmdText = "SELECT * FROM " + table + " WHERE ";
            
                for (int i = 0; i < identifiers.Length - 1; i++)
                    cmdText = cmdText + identifiers[i] + " AND " ;
                cmdText = cmdText + identifiers[identifiers.Length-1];
                System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
                command.Connection = dbConnection;
                command.Transaction = transaction;
                ret = command;
            }
			return ret;
		}

		/// <summary>
		/// id is inserted as a column name and value as an escaped literal. For example, table
		/// lic.featureset, id featureid and value X give SELECT * FROM lic.featureset WHERE
		/// featureid='X'.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createSelectCommand(System.String table, System.String id, System.String value, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "SELECT * FROM " + table + " WHERE " + id + "=" + "'" + escapeSql(value) + "'";
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}
		
		/// <summary>
		/// userhostid is compared with an N-prefixed literal because that column is nvarchar(64);
		/// featureid is varchar and gets a plain literal.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createCountCommand(System.String userHostId, System.String featureId, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "SELECT COUNT(*) FROM " + licenseSetTable + " WHERE userhostid=" + "N'" + escapeSql(userHostId) + "' AND featureid='" + escapeSql(featureId) + "'";
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		/// <summary>
		/// Shared by updateFeature and updatePackage; licenses_used must already be encoded by the
		/// caller.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createUpdateLicensesUsedCommand(System.String table, System.String id, System.String value, System.String licenses_used, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "UPDATE " + table + " SET " + "licensesused" + "=" + "'" + escapeSql(licenses_used) + "'" + " WHERE " + id + "=" + "'" + escapeSql(value) + "'";
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		/// <summary>
		/// userhostid is built as the escaped user id, a plus sign and the escaped host id,
		/// N-prefixed for the nvarchar column. Start, expiry and included features are encoded
		/// before escaping, while license id, connection id, feature id and license key are stored
		/// as given.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createInsertLicenseCommand(ILicense license, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "INSERT INTO " + licenseSetTable + "( licenseid,connectionid,userhostid,featureid,starttimestamp,endtimestamp,includedfeatures,licensekey )" + " Values ( " + "'" + escapeSql(license.getID()) + "'" + ", " + "'" + escapeSql(license.getConnectionID()) + "'" + ", " + "N" + "'" + escapeSql(license.getUserID()) + "+" + escapeSql(license.getHostID()) + "'" + ", " + "'" + escapeSql(license.getFeatureID()) + "'" + ", " + "'" + escapeSql(encode(license.getStartTimestamp().ToString())) + "'" + ", " + "'" + escapeSql(encode(license.getExpiryTimestamp().ToString())) + "'" + ", " + "'" + escapeSql(encode(license.getIncludedFeatures())) + "'" + ", " + "'" + escapeSql(license.getLicenseKey()) + "'" + " )";
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		/// <summary>
		/// Only userhostid gets the N prefix, matching its nvarchar type. Any other key is used as
		/// a column name compared with a plain literal.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createDeleteLicenseCommand(System.String key, System.String value, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "";
			if (key.Equals("userhostid"))
				{
					cmdText = "DELETE FROM " + licenseSetTable + " WHERE " + key + "=" + "N" + "'" + escapeSql(value) + "'";
				}
			else
				{
					cmdText = "DELETE FROM " + licenseSetTable + " WHERE " + key + "=" + "'" + escapeSql(value) + "'";
				}
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		/// <summary>
		/// Lists every licenseset row for one connection id; getCheckedOutFeatures_byConnectID
		/// reads the featureid at ordinal 3 from these rows.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createGetLicenseByConnectIDCommand(System.String connectId, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "SELECT * FROM " + licenseSetTable + " WHERE " + "connectionid" + "=" + "'" + escapeSql(connectId) + "'";
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		/// <summary>
		/// Matches on licenseid alone and writes encoded timestamps plus the raw license key,
		/// mirroring how createInsertLicenseCommand stored them.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createUpdateLicenseCommand(ILicense license, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "UPDATE " + licenseSetTable + " SET " + "starttimestamp" + "=" + "'" + escapeSql(encode(license.getStartTimestamp().ToString())) + "'" + ", " + "endtimestamp" + "=" + "'" + escapeSql(encode(license.getExpiryTimestamp().ToString())) + "'" + ", " + "licensekey" + "=" + "'" + escapeSql(license.getLicenseKey()) + "'" + " WHERE " + "licenseid" + "=" + "'" + escapeSql(license.getID()) + "'";
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createSelectAllCommand(System.String table, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "SELECT * FROM " + table;
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		[JavaThrownExceptions("1;System/Exception;")]
		private System.Data.Common.DbCommand createDeleteAllCommand(System.String table, System.Data.Common.DbTransaction transaction)
		{
			System.String cmdText = "DELETE FROM " + table;
			System.Data.Common.DbCommand command = DataBaseUtilBaseImpl.CreateCommand(cmdText);
			command.Connection = dbConnection;
			command.Transaction = transaction;
			System.Data.Common.DbCommand ret = command;
			return ret;
		}

		/// <summary>
		/// Null becomes the empty string, so a null value is stored as an empty literal rather than
		/// NULL. Every single quote is doubled so the value stays inside its literal; for example,
		/// it's becomes it''s.
		/// </summary>
		private static System.String escapeSql(System.Object value)
		{
			return (value == null)?"":value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// A NULL column reads as the empty string, which is what decode then receives for encoded
		/// columns.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.String getStringFromReader(System.Data.Common.DbDataReader reader, int index)
		{
			return (reader.IsDBNull(index))?"":reader.GetString(index);
		}

		/// <summary>
		/// A NULL column reads as the current local time.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.DateTime getDateFromReader(System.Data.Common.DbDataReader reader, int index)
		{
			return (reader.IsDBNull(index))?DateTime.Now:reader.GetDateTime(index);
		}

		/// <summary>
		/// A NULL column reads as 0.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.Int32 getIntegerFromReader(System.Data.Common.DbDataReader reader, int index)
		{
			return (reader.IsDBNull(index))?0:reader.GetInt32(index);
		}

		/// <summary>
		/// Reads ordinals 0 to 2. Only licensesused is decoded; the key stays as stored so
		/// createFeature can resolve it.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private DbFeature createDbFeature(System.Data.Common.DbDataReader reader)
		{
			System.String id = getStringFromReader(reader, 0);
			System.String key = getStringFromReader(reader, 1);
			System.String lInUse = decode(getStringFromReader(reader, 2));
	
			DbFeature ret = new DbFeature(id,key,lInUse);
			return ret;
		}

		/// <summary>
		/// Resolves the stored key through LicenseElm into a handle; -1 means no match and gives
		/// null. Otherwise the name, version, days remaining and allocated count are read and the
		/// handle is released. The row's id, split into name and version, must then agree with the
		/// key's values or the method throws. Expiry is now plus the days remaining, so it is
		/// recomputed on every load.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private Feature createFeature(DbFeature dbFeature)
		{
			// For example, id Editor 2.0 splits into Editor and 2.0. An id without a space leaves
			// no second chunk, and the idChunks[1] access below throws.
			System.String[] idChunks = dbFeature.id.Split(' ');
			int featureKey = lornevia.util.LicenseElm.instance().getLicenseFromKey(dbFeature.key);
			if (featureKey == -1)
			{
				return null;
			}
			System.String ltFeature = lornevia.util.LicenseElm.instance().getLicenseFeature(featureKey);
			System.String ltVersion = lornevia.util.LicenseElm.instance().getLicenseVersion(featureKey);
			double daysRemaining = lornevia.util.LicenseElm.instance().getLicenseDaysRemaining(featureKey);
			System.DateTime expiryDate = System.DateTime.Now.AddDays(daysRemaining);
			int licenseCount = lornevia.util.LicenseElm.instance().getLicensesAllocated(featureKey);
			// Released before the comparison, so the mismatch throw below does not leave the
			// handle held.
			lornevia.util.LicenseElm.instance().releaseLicenseHandle(featureKey);
			// Both comparisons are exact, case-sensitive string equality.
			if (!ltFeature.Equals(idChunks[0]) || !ltVersion.Equals(idChunks[1]))
			{
				throw new System.Exception("createFeatureDB: key does not match name or version");
			}
	
			// licensesUsed is the decoded text from createDbFeature and must parse as an Int32.
			// The stored key goes into the Feature unchanged.
			Feature ret = new Feature(ltFeature, ltVersion, dbFeature.key, expiryDate, licenseCount, System.Int32.Parse(dbFeature.licensesUsed));
			return ret;
		}

		/// <summary>
		/// Reads ordinals 0 to 4. licensesused and includedfeatures are decoded; licensekey and
		/// featurekey stay as stored.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private DbPackage createDbPackage(System.Data.Common.DbDataReader reader)
		{
			System.String id = getStringFromReader(reader, 0);
			System.String key = getStringFromReader(reader, 1);
			System.String lInUse = decode(getStringFromReader(reader, 2));
			System.String includedFeatures = decode(getStringFromReader(reader, 3));
			System.String featureKey = getStringFromReader(reader, 4);
			
			DbPackage ret = new DbPackage(id,key,lInUse, includedFeatures, featureKey);
			return ret;
		}
		
		/// <summary>
		/// Same resolution, handle release and name/version check as createFeature. The decoded
		/// included features and the raw feature key are passed on to the Package.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private Package createPackage(DbPackage dbPackage)
		{
			System.String[] idChunks = dbPackage.id.Split(' ');
			int packageKey = lornevia.util.LicenseElm.instance().getLicenseFromKey(dbPackage.key);
			if (packageKey == -1)
			{
				return null;
			}
			System.String ltFeature = lornevia.util.LicenseElm.instance().getLicenseFeature(packageKey);
			System.String ltVersion = lornevia.util.LicenseElm.instance().getLicenseVersion(packageKey);
			double daysRemaining = lornevia.util.LicenseElm.instance().getLicenseDaysRemaining(packageKey);
			System.DateTime expiryDate = System.DateTime.Now.AddDays(daysRemaining);
			int licenseCount = lornevia.util.LicenseElm.instance().getLicensesAllocated(packageKey);
			lornevia.util.LicenseElm.instance().releaseLicenseHandle(packageKey);
			if (!ltFeature.Equals(idChunks[0]) || !ltVersion.Equals(idChunks[1]))
			{
				throw new System.Exception("createPackageDB: key does not match name or version");
			}
	
			Package ret = new Package(ltFeature, ltVersion, dbPackage.key, expiryDate, licenseCount, System.Int32.Parse(dbPackage.licensesUsed), dbPackage.includedFeatures, dbPackage.featureKey);
			return ret;
		}

		
		/// <summary>
		/// Reads ordinals 0 to 7 in licenseset order. Both timestamps and includedfeatures are
		/// decoded; the ids and the license key stay as stored.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private DbLicense createDbLicense(System.Data.Common.DbDataReader reader)
		{
			System.String id = getStringFromReader(reader, 0);
			System.String connectionId = getStringFromReader(reader, 1);
			System.String userHostId = getStringFromReader(reader, 2);
			System.String featureId = getStringFromReader(reader, 3);
			System.String startTimestamp = decode(getStringFromReader(reader, 4));
			System.String endTimestamp = decode(getStringFromReader(reader, 5));
			System.String includedFeatures = decode(getStringFromReader(reader, 6));
			System.String licenseKey = getStringFromReader(reader, 7);
	
			DbLicense ret = new DbLicense(id, connectionId, userHostId, featureId, startTimestamp, endTimestamp, includedFeatures, licenseKey);
			return ret;
		}
		
		/// <summary>
		/// Fills only tokens[0], with the license id up to its first period; for example, abc.123
		/// gives abc. The other fifteen slots stay null for LicenseFactory, and an id without a
		/// period puts the whole id in tokens[0].
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private ILicense createLicense(DbLicense dbLicense)
		{
			System.String[] tokens = new System.String[16];
			char[] periodChar = new char[]{'.'};
			System.String[] idChunks = dbLicense.id.Split(periodChar);
			tokens[0] = idChunks[0];
		
			ILicense ret = LicenseFactory.instance().createLicense(dbLicense, tokens);
			return ret;
		}
		
		/// <summary>
		/// Encodes the count in place. Any exception is swallowed, leaving the field unencoded.
		/// </summary>
		private void  encode(DbFeature feature)
		{
			try
			{
				feature.licensesUsed = encode(feature.licensesUsed);
			}
			catch (System.Exception e)
			{
			}
		}
		
		/// <summary>
		/// Encodes both fields in place and swallows any exception. If the second step fails,
		/// licensesUsed is already encoded while includedFeatures stays plain.
		/// </summary>
		private void  encode(DbPackage pkg)
		{
			try
			{
				pkg.licensesUsed = encode(pkg.licensesUsed);
				pkg.includedFeatures = encode(pkg.includedFeatures);
			}
			catch (System.Exception e)
			{
			}
		}
		
		/// <summary>
		/// Encodes included features and both timestamps in place, in that order, and swallows any
		/// exception, so a failure part way leaves a mix of encoded and plain fields.
		/// </summary>
		private void  encode(DbLicense license)
		{
			try
			{
				license.includedFeatures = encode(license.includedFeatures);
				license.start_timestamp = encode(license.start_timestamp);
				license.end_timestamp = encode(license.end_timestamp);
			}
			catch (System.Exception e)
			{
			}
		}
		
		/// <summary>
		/// A new SecureConverter is built from the static KEY and IV on every call. decode must use
		/// the same pair, or values stored earlier will not read back.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.String encode(System.String plaintext)
		{
			SecureConverter cryptor = new SecureConverter(KEY, IV);
			System.String ret = cryptor.encode(plaintext);
			return ret;
		}
		
		/// <summary>
		/// Mirrors encode with the same static key pair; every column written through encode is
		/// read back through here.
		/// </summary>
		[JavaThrownExceptions("1;System/Exception;")]
		private System.String decode(System.String encoded)
		{
			SecureConverter cryptor = new SecureConverter(KEY, IV);
			System.String ret = cryptor.decode(encoded);
			return ret;
		}

		
		/// <summary>
		/// Closes the connection and clears the field in finally, even when Close throws, so a
		/// second Dispose does nothing. SuppressFinalize runs only on the call that finds a
		/// connection.
		/// </summary>
		public virtual void  Dispose()
		{
			if (dbConnection != null)
			{
				try
				{
					dbConnection.Close();
				}
				finally
				{
					dbConnection = null;
					System.GC.SuppressFinalize(this);
				}
			}
		}

		/// <summary>
		/// Calls ObjectImpl.clone and then the base shallow copy. The clone shares this object's
		/// dbConnection, so disposing either one closes it for both.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			System.Object tempObject = base.MemberwiseClone();
			return tempObject;
		}
		/// <summary>
		/// Delegates the text form to ObjectImpl.jloToString.
		/// </summary>
		[JavaFlags(4227073)]public override System.String ToString()
		{
			System.String tempString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return tempString;
		}
	}
}
