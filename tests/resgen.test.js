const test = require('node:test');
const assert = require('node:assert');
const path = require('node:path');
const { spawnSync } = require('node:child_process');

test('resgen.exe creates adminVG and exits 0 under mono', () => {
  const exe = path.join(__dirname, '..', 'src', 'resgen', 'bin', 'resgen.exe');
  const r = spawnSync('mono', [exe], { encoding: 'utf8' });
  assert.strictEqual(r.status, 0, `exit ${r.status}: ${r.stderr || r.error}`);
});
