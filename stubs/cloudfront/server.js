// Stand-in for the Amazon CloudFront REST API (2010-11-01), which can't be had here: only the calls
// the CloudFront dialog makes (list and create distributions, get and update a config), kept in
// memory. Requests are signed like CloudFront's: "Authorization: AWS KEY:SIG", SIG the base64
// HMAC-SHA1 of the Date (or x-amz-date) header with the secret key.
// Usage: node server.js PORT [ACCESS_KEY SECRET_KEY]   (keys default to the S3 stand-in's)
'use strict';
const http = require('http');
const crypto = require('crypto');

const port = Number(process.argv[2] || 4570);
const accessKey = process.argv[3] || 'S3RVER';
const secretKey = process.argv[4] || 'S3RVER';
const ns = 'http://cloudfront.amazonaws.com/doc/2010-11-01/';
const distributions = new Map(); // id -> { config, etag, domain, modified }

const random = (n) => crypto.randomBytes(n).toString('hex').slice(0, n).toUpperCase();
const tag = (xml, name) => { const m = new RegExp(`<${name}>([^<]*)</${name}>`).exec(xml); return m ? m[1] : ''; };

function summary(id, d) {
  return `<Id>${id}</Id><Status>Deployed</Status><LastModifiedTime>${d.modified}</LastModifiedTime>` +
    `<DomainName>${d.domain}</DomainName>`;
}
function distribution(id, d) {
  return `<?xml version="1.0" encoding="UTF-8"?><Distribution xmlns="${ns}">${summary(id, d)}` +
    `<InProgressInvalidationBatches>0</InProgressInvalidationBatches>${d.config}</Distribution>`;
}
function error(res, status, code, message) {
  res.writeHead(status, { 'Content-Type': 'text/xml' });
  res.end(`<?xml version="1.0" encoding="UTF-8"?><ErrorResponse xmlns="${ns}"><Error><Type>Sender</Type>` +
    `<Code>${code}</Code><Message>${message}</Message></Error></ErrorResponse>`);
}
function signed(req) {
  const date = req.headers['x-amz-date'] || req.headers['date'] || '';
  const sig = crypto.createHmac('sha1', secretKey).update(date).digest('base64');
  return req.headers['authorization'] === `AWS ${accessKey}:${sig}`;
}
function store(id, config, res, status) {
  const d = distributions.get(id);
  d.config = config.replace(/<\?xml[^>]*\?>/, '').replace(/ xmlns="[^"]*"/, '');
  d.etag = 'E' + random(13);
  d.modified = new Date().toISOString();
  res.writeHead(status, { 'Content-Type': 'text/xml', ETag: d.etag, Location: `/2010-11-01/distribution/${id}` });
  res.end(distribution(id, d));
}

http.createServer((req, res) => {
  let body = '';
  req.on('data', (c) => { body += c; });
  req.on('end', () => {
    if (!signed(req)) return error(res, 403, 'SignatureDoesNotMatch', 'The request signature does not match.');
    const path = req.url.split('?')[0].replace(/\/$/, '');
    const one = /^\/2010-11-01\/distribution\/([^/]+)(\/config)?$/.exec(path);
    if (path === '/2010-11-01/distribution' && req.method === 'GET') {
      let list = '';
      for (const [id, d] of distributions) {
        list += `<DistributionSummary>${summary(id, d)}<S3Origin><DNSName>${tag(d.config, 'DNSName')}</DNSName>` +
          `</S3Origin><Comment>${tag(d.config, 'Comment')}</Comment><Enabled>${tag(d.config, 'Enabled')}</Enabled>` +
          `</DistributionSummary>`;
      }
      res.writeHead(200, { 'Content-Type': 'text/xml' });
      return res.end(`<?xml version="1.0" encoding="UTF-8"?><DistributionList xmlns="${ns}"><Marker></Marker>` +
        `<MaxItems>100</MaxItems><IsTruncated>false</IsTruncated>${list}</DistributionList>`);
    }
    if (path === '/2010-11-01/distribution' && req.method === 'POST') {
      if (!tag(body, 'DNSName')) return error(res, 400, 'MalformedInput', 'No origin.');
      const id = 'E' + random(13);
      distributions.set(id, { domain: `d${random(13).toLowerCase()}.cloudfront.net` });
      return store(id, body, res, 201);
    }
    const d = one && distributions.get(one[1]);
    if (!d) return error(res, 404, 'NoSuchDistribution', 'The specified distribution does not exist.');
    if (req.method === 'GET' && one[2]) {
      res.writeHead(200, { 'Content-Type': 'text/xml', ETag: d.etag });
      return res.end(`<?xml version="1.0" encoding="UTF-8"?>${d.config.replace('<DistributionConfig>', `<DistributionConfig xmlns="${ns}">`)}`);
    }
    if (req.method === 'PUT' && one[2]) {
      if (req.headers['if-match'] !== d.etag) return error(res, 412, 'PreconditionFailed', 'The ETag does not match.');
      return store(one[1], body, res, 200);
    }
    return error(res, 400, 'InvalidArgument', 'Unsupported request.');
  });
}).listen(port, '127.0.0.1');
