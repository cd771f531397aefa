using System;
using System.Collections.Generic;
using lornevia.c4;
using lornevia.c4.utilities;

namespace lornevia.application.mirror
{
public abstract partial class MirrorBridge
{
    /// <summary>
    /// Takes the information the bridge answers with: the private product's once it is attached,
    /// else the catalog entry of the bridge's own identifier. The bridge itself is the Information
    /// handed out, so its product identifier stays its own.
    /// </summary>
    public virtual void initializeInformation()
    {
        Information information = (this.m_product != null)
            ? (Information)Result.resolve(this.m_product.getInformation())
            : ProductInformation.getInformation(this.m_productIdentifier);
        this.m_information = new Dictionary<String, String>();
        if (information != null)
        {
            AsyncResult[] values = { information.getCompanyName(), information.getCompanyURL(), information.getCompanyPhone(), information.getProductFamily(), information.getProductIdentifier(), information.getProductName(), information.getProductDescription(), information.getProductVersion(), information.getProductLocation(), information.getProductClass(), information.getProductIcon(), information.getProductContainer(), information.getProductArguments(), information.getProductRemote(), information.getPlatformVersions() };
            for (int i = 0; i < ProductInformation.informationAttributes.Length; i++)
            {
                this.m_information[ProductInformation.informationAttributes[i]] = (values[i] != null) ? Result.resolveAsString(values[i]) : null;
            }
        }
        if (this.m_results == null)
        {
            this.m_results = new Dictionary<String, AsyncResult>();
            this.m_results.Add("productIdentifier", new CompletedResult(this, this.m_productIdentifier));
        }
        this.m_productInfo = this;
    }
}
}
